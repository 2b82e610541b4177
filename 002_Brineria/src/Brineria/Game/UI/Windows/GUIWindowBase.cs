/*
 * Base for immediate-mode GUI windows that add themselves to WindowRegistry.Mono when built and
 * leave it on disposal. Drawing goes through OnCustomGUI, which runs InitGUI once on the first
 * call and then DisplayGUI only while visible. Changing Visible runs OnVisibleChanging, stores the
 * value, runs OnVisibleChanged, informs UIWindow.SetActive, then calls OnGetVisible or
 * OnGetInvisible.
 */
using BRARIMEX;
using UnityEngine;
using Brineria.UI;

namespace Brineria.Game.UI.Windows {
	public class GUIWindowBase : RuntimeComponent, IGUIComponent, IUIElement, IUIWindow {
		
		#region types
		#endregion
		
		#region static
		public static readonly GUILayoutOption DoNotExpandWidth = GUILayout.ExpandWidth(false);
		public static readonly GUILayoutOption ExpandHeight = GUILayout.ExpandHeight(true);
		
		private static int _indentLevel;
		#endregion
		
		private bool _visible;
		
		protected bool initGUI;
		protected string name;
		protected WindowType windowType;


		protected GUIWindowBase() : base(false) {
			WindowRegistry.Mono.Add(this);
		}
		
		public int  ID { get { return componentID; } }

		public bool Visible {
			get { return _visible;  }
			set {
				if (_visible == value) { return; }
				
				OnVisibleChanging();
				_visible = value;
				OnVisibleChanged ();
				UIWindow.SetActive(this, value);			
				
				if (value) {
					OnGetVisible();
				}
				else {
					OnGetInvisible();
				}
			}
		}
		
		public string Name {
			get { return name; }
			set {
				if (name == value) { return; }
				
				OnNameChanging();
				name = value;
				OnNameChanged();
			}
		}
		
		/// <summary>
		/// force reaches OnCustomGUI while hidden, which can run InitGUI, but DisplayGUI still
		/// needs Visible.
		/// </summary>
		public void Repaint(bool force = false) {
			if (_visible || force) { OnCustomGUI(); }
		}
		
		public WindowType WindowType { get { return windowType; } }

		protected virtual void OnNameChanging() {
		}
		
		protected virtual void OnNameChanged() {	
		}		

		protected virtual void OnVisibleChanging() {
		}
		
		protected virtual void OnVisibleChanged() {
		}
		
		protected virtual void OnGetVisible() {
		}
		
		protected virtual void OnGetInvisible() {
		}

		public void OnCustomGUI() {
			if (!initGUI) {
				InitGUI ();
				initGUI = true;
			}
			
			if (Visible) {
				DisplayGUI();
			}
		}
		
		protected virtual void InitGUI() {
		}
		
		protected virtual void DisplayGUI() {		
		}
		
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		
			// Registry removal happens only on explicit disposal, not on the disposing-false path.
			if (!disposing) { return; }
			
			WindowRegistry.Mono.Remove(this);
		}
		
		#region properties
		/// <summary>
		/// Each level up opens a horizontal group, 20 px of space and a vertical group, and each
		/// level down closes one pair; negative values clamp to 0. Going from 0 to 2 opens two
		/// pairs, so the level must return to 0 within the same GUI pass for GUILayout's Begin and
		/// End calls to balance.
		/// </summary>
		public static int IndentLevel {
			get { return _indentLevel; }
			set {
				value = Mathf.Max(value, 0);
				
				while (_indentLevel != value) {
					if(value > _indentLevel) {
						_indentLevel++;
						GUILayout.BeginHorizontal();
						GUILayout.Space(20);
						GUILayout.BeginVertical();
					}
					else {
						_indentLevel--;
						GUILayout.EndVertical();
						GUILayout.EndHorizontal();
					}
				}
			}
		}
		#endregion
	}
}
