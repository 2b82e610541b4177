/*
 * Handles click and drag on a store item's icon. The owner calls Init once, sets item, then passes
 * each pointer event to ProcessEvent. A click emits ConstructionSelectedEvent. A drag that leaves
 * the threshold rect lifts the icon under StoreUIView.mainTransform and moves it with the pointer.
 * When the pointer also leaves the in rect, the icon is put back and the event is emitted with
 * isDraggedOut set. The dragFinished flag makes the rest of that gesture's drag events do nothing
 * until EndDrag clears it.
 */
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brineria.MVCS;
using UnityTools = BRARIMEX.Utility.UnityTools;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
	public class StoreItemInteractionHelper
	{
		#region protected fields

		protected Brineria.MVCS.IEventDispatcher dispatcher;
		protected RectTransform iconRect;

		protected Vector3 initPosition;
		protected Transform initTransform;

		/// <summary>
		/// This is the pointer position minus the icon position, taken at capture time. Subtracting
		/// it while dragging keeps the icon at the same spot under the pointer instead of snapping
		/// it there.
		/// </summary>
		protected Vector2 pointerOffset;
		protected bool isDragging;
		protected Graphic itemToDrag;

		protected RectTransform thresholdRect;
		protected RectTransform inRect;

        #endregion
		public bool dragFinished = false;
		#region public methods

		public void Init(Graphic draggedItem, RectTransform thrashold, RectTransform inZone, Brineria.MVCS.IEventDispatcher externalDispatcher)
		{
			itemToDrag = draggedItem;
			this.iconRect = UnityTools.TryRectTransform(draggedItem);
			initPosition = iconRect.anchoredPosition;
			initTransform = iconRect.parent;
			thresholdRect = thrashold;
			inRect = inZone;
			dispatcher = externalDispatcher;
        }

		internal BuildingEntity item;

		/// <summary>
		/// Returns false only while a drag is moving the icon, which tells the caller the event was
		/// used here. All other events return true.
		/// </summary>
		public bool ProcessEvent(uGUIEventListener source)
		{
			switch (source.EventType)
			{
				case EventTriggerType.PointerClick:
					DispatchSelect(false);
					break;

				case EventTriggerType.Drag:
                    // Once a selection has been sent, later drag events in the same gesture are
                    // ignored.
                    if (dragFinished) break;

                    if (CanStartDrag(source))
						CaptureDraggedItem(source);

					if (isDragging)
					{
						BRARIMEX.Utility.uGUITools.SetPosition(iconRect, source.PointerData.position - pointerOffset);
						if (IsOutOfBounds(source))
						{
							ReleaseDraggedItem();

							DispatchSelect(true);
						}

						return false;
					}
					break;

				case EventTriggerType.EndDrag:
					dragFinished = false;
					ReleaseDraggedItem();
				break;
            }

			return true;
        }

        #endregion

        #region protected methods

        bool CanStartDrag(uGUIEventListener source)
		{
			return !isDragging && IsOutOfTrashold(source);
		}

		bool IsOutOfTrashold(uGUIEventListener source)
		{
			var rect = BRARIMEX.Utility.uGUITools.GetScreenRect(thresholdRect, true);
			var pointerPosition = source.PointerData.position;

			return !rect.Contains(pointerPosition);
		}

		void CaptureDraggedItem(uGUIEventListener source)
		{
			pointerOffset = source.PointerData.position - (Vector2)iconRect.position;
			// Passing true for worldPositionStays keeps the icon where it is on screen while
			// moving it to the shared parent.
			iconRect.SetParent(StoreUIView.mainTransform, true);

			// Turning raycastTarget off makes pointer raycasts pass through the icon while it
			// follows the pointer.
			itemToDrag.raycastTarget = false;
			isDragging = true;
		}

		bool IsOutOfBounds(uGUIEventListener source)
		{
			var rect = BRARIMEX.Utility.uGUITools.GetRect(inRect, true);
			var pointerPosition = source.PointerData.position;

			return !rect.Contains(pointerPosition);
		}

		public void ReleaseDraggedItem()
		{
            // This restores the parent and anchored position saved in Init. It is also called from
            // StoreItemView.SetData, so it must work when no drag is in progress.
            isDragging = false;

            iconRect.SetParent(initTransform);
            BRARIMEX.Utility.uGUITools.SetLocalPosition(iconRect, initPosition);
            iconRect.SetAsLastSibling();

            itemToDrag.raycastTarget = true;
        }

		void DispatchSelect(bool isDraggedOut)
		{
            // Setting this first means the rest of the drag events in the gesture are dropped by
            // ProcessEvent.
            dragFinished = true;
            dispatcher.Emit(new ConstructionSelectedEvent() { item = item, isDraggedOut = isDraggedOut });
		}
		#endregion
	}
}
