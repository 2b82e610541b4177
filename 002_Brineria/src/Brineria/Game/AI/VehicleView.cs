/*
 * Makes a vehicle clickable and focusable. A click outside any edit mode gives focus to the
 * vehicle, and gaining or losing focus starts or stops the camera following it. Drags on the
 * vehicle are passed to the back raycaster's listener, and the repulsion flag fades the vehicle's
 * alpha out and back in.
 */
using Brineria.Game.Components;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Scripts;
using UnityEngine;
using UnityEngine.EventSystems;

using UGUI = Brineria.UI.uGUI.uGUIEventListener;


namespace Brineria.Game.AI
{
	public class VehicleView : MonoBehaviour, IFocusReceiver, IRepulsionAlphaClient, IFollowTarget
	{
		Renderer _renderer;

		/// <summary>
		/// False when the object has no Renderer.
		/// </summary>
		public bool Visible { get { return _renderer != null && _renderer.isVisible; } }

		protected bool canBeRepulsed = true;
		
		protected bool inRepulsion;

		protected virtual void Awake()
		{
			_renderer = GetComponent<Renderer>();

			var alpha = AlphaComponent.Require(gameObject);
			alpha.shadowPolicy = AlphaComponent.ShadowPolicy.MoreZero;
		}

		void Start()
		{
			ObjectWithBounds = new ObjectWithBounds(transform);

			var uiItem = UGUI.Get(this.gameObject);
			uiItem.Click += (i) => {
				OnPointerClick();
			};
			uiItem.Drag += (i) => {
				UGUI.Translate(i, Brineria.UI.uGUI.uGUIBackRaycaster.EventListener);
			};

			LODService.InitializeLOD(this.gameObject);
		}

		public void OnPointerClick() 
		{
			if(uGUIHUDWindow.EditorLogic.GetMode() != HUDWindow.EditMode.None)
				return;

			FocusService.Mono.UI.Focus(this);
		}
	
		#region IFocusReceiver

		public void GotFocus(FocusScope scope)
		{
			CameraControl.Mono.Follow(this);
		}

		public void LostFocus(FocusScope scope)
		{
			CameraControl.Mono.Unfollow(this);
		}

		public void SetFollowing(bool value)
		{
		}

		#endregion
		#region IFollowTarget
		
		/// <summary>
		/// Returns null once the object is destroyed, because Unity's bool conversion is then
		/// false.
		/// </summary>
		public Transform Transform { get { return this ? transform : null; } }
		
		#endregion

		#region IViewPart
		
		public ObjectWithBounds ObjectWithBounds { get; private set; }
		
		#endregion
		#region IRepulsionAlphaClient
		
		public bool CanBeRepulsed
		{
			get { return canBeRepulsed; }
			set { canBeRepulsed = value; }
		}
		
		public bool InRepulsion
		{
			get { return inRepulsion; }
			set
			{
				// Only a change starts a fade: to alpha 0 when repulsed and back to 1 otherwise,
				// over 0.2 seconds.
				if(inRepulsion == value)
					return;
				inRepulsion = value;
				AlphaComponent.Begin(gameObject, value ? 0 : 1, 0.2f);
			}
		}

		#endregion
	}
}
