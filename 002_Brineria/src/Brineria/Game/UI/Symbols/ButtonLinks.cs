/*
 * Gives a button view lookups for its value text, label and icon, each found by passing an array
 * of three candidate names, and turns pointer clicks into view click events. Initialize runs the
 * base setup first and then attaches one PointerClick handler. Each click emits CLICK twice: once
 * through the dispatcher and once without it.
 */
namespace Brineria.Game.UI.Symbols {
	using UnityEngine;
	using UnityEngine.UI;
	using Brineria.MVCS;
	using Brineria.UI;
	using Brineria.UI.uGUI;
	using BRARIMEX.Utility;


	public class ButtonLinks : StyleLinks {
	#region Properties

		public ICommand onClick;

		#region Instance

			public IUIText Value {
				get {
					return RequireCacheByObject(valueTextID, UIFactory.GetTextFunc);
				}
			}


			public IUIText Label {
				get {
					return RequireCacheByObject(valueLabelID, UIFactory.GetTextFunc);
				}
			}


			public Image Icon {
				get {
					return GetComponentByObject<Image>(valueIconID);
				}
			}


			public uGUIEventListener Events {
				get {
					return uGUIEventListener.Get(GameObject);
				}
			}

		#endregion

		/// <summary>
		/// Candidate names passed together to one lookup, so a child under any of these spellings
		/// can serve as the value text.
		/// </summary>
		static readonly string[] valueTextID = { "VALUE-TEXT", "VALUE_TEXT", "value" };
		static readonly string[] valueIconID = { "VALUE-ICON", "VALUE_ICON", "icon" };
		static readonly string[] valueLabelID = { "VALUE-LABEL", "VALUE_LABEL", "label" };
		#endregion Properties

	#region Life Cycle

		public override void Initialize() {
			base.Initialize();
			InitializeEvents();
		}

		private void InitializeEvents() {
			uGUIEventListener events = Events;
			// With no listener, no click handler is attached and clicks emit nothing.
			if (events == null) return;

			events.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, 
				(x) => { 
					ViewEvent.CLICK.Emit<IView>(this, dispatcher);
					ViewEvent.CLICK.Emit<IView>(this);
				}
			);
		}

	#endregion Life Cycle
	}

}
