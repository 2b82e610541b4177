/*
 * An obsolete listener that turns hover, press, select, click and drag callbacks into Unity
 * EventTrigger events on pointer data. When no pointer data is available, hover and press fall
 * back to setting IsOver or IsDown.
 */
namespace Brineria.Game.UI
{
	using System;
	using UG = UnityEngine;
	using UI = Brineria.UI.uGUI;
	using Brineria.UI;
	using BRARIMEX.Utility;

	[Obsolete("Use uGUIEventListener instead!")]

	public class UIEventTrace : UI.uGUIEventListener
	{
		/// <summary>
		/// Cached in Awake and cleared in OnDestroy. They hide the inherited transform and
		/// gameObject properties.
		/// </summary>
		[NonSerialized]
		public UG.Transform transform;

		[NonSerialized]
		public UG.GameObject gameObject;

		public static UIEventTrace Get(UG.GameObject go)
		{
			// Gets the UIEventTrace on the given object through the RequireComponent extension.
			return go.RequireComponent<UIEventTrace>();
		}

		protected override void Awake()
		{
			base.Awake();
			this.transform = base.transform;
			this.gameObject = base.gameObject;
		}

		protected override void OnDestroy()
		{
			this.transform = null;
			this.gameObject = null;
		}

		// MARK: - Events

		protected virtual void OnHover(bool isPointerOver)
		{
			var pointer = GetPointer();
			if (pointer != null)
			{
				var newEvent = isPointerOver
					? UG.EventSystems.EventTriggerType.PointerEnter
					: UG.EventSystems.EventTriggerType.PointerExit;

                // Only entering records this object as pointerEnter. Exit leaves the field as it
                // was.
                if( isPointerOver ) pointer.pointerEnter = gameObject;

				this.NotifyEvent( newEvent, pointer );
			}
			else
			{
				this.IsOver = isPointerOver;
			}
		}

		protected virtual void OnPress(bool isPointerDown)
		{
			var pointer = GetPointer();
			if (pointer != null)
			{
				var newEvent = isPointerDown
					? UG.EventSystems.EventTriggerType.PointerDown
					: UG.EventSystems.EventTriggerType.PointerUp;

                // On press, both pointerPress and rawPointerPress point at this object. Release
                // leaves them untouched, so the PointerUp handlers can still see what was pressed.
                if( isPointerDown )
                {
                    pointer.pointerPress = gameObject;
				    pointer.rawPointerPress = gameObject;
                }

				this.NotifyEvent( newEvent, pointer );
			}
			else
			{
				this.IsDown = isPointerDown;
			}
		}

		protected virtual void OnSelect(bool hasSelection)
		{
			var pointer = GetPointer();
			var newEvent = hasSelection
				? UG.EventSystems.EventTriggerType.Select
				: UG.EventSystems.EventTriggerType.Deselect;

			// Unlike the other handlers, this one notifies even when the pointer is null.
			this.NotifyEvent(newEvent, pointer);
		}

		protected virtual void OnClick()
		{
			var pointer = GetPointer();
			if (pointer != null)
			{
				// The click count goes up before notifying, so handlers see the new count. A
				// double click adds one more on the same pointer data.
				pointer.clickCount++;
				this.NotifyEvent(UG.EventSystems.EventTriggerType.PointerClick, pointer);
			}
		}

		protected virtual void OnDoubleClick()
		{
			var pointer = GetPointer();
			if (pointer != null)
			{
				pointer.clickCount++;
				this.NotifyEvent(UG.EventSystems.EventTriggerType.PointerClick, pointer);
			}
		}

		protected virtual void OnDrag(UG.Vector2 delta)
		{
			var pointer = GetPointer();
			if (pointer != null)
			{
				// The delta is not forwarded, and handlers read the drag from the pointer data.
				this.NotifyEvent(UG.EventSystems.EventTriggerType.Drag, pointer);
			}
		}

		protected virtual void OnScroll(float delta)
		{
		}

		// MARK: - Event Data

		private UG.EventSystems.PointerEventData GetPointer()
		{
            return null;
		}

		private UG.EventSystems.PointerEventData GetPointer(int pointerID)
		{
			UI.uGUIEventListener.PointerState pointer;
			if (this.pointers.TryGetValue(pointerID, out pointer)) return pointer.data;

			// No event system active?
			if (UG.EventSystems.EventSystem.current == null) return null;

			// Create the event on demand
			var eventData = new UG.EventSystems.PointerEventData(UG.EventSystems.EventSystem.current);
			this.UpdatePointer(eventData);

			return eventData;
		}

		private void UpdatePointer(UG.EventSystems.PointerEventData pointer)
		{
		}
	}

}
