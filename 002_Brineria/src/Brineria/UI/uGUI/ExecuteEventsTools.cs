/*
 * Drives Unity's EventSystem by EventTriggerType. Two parallel switches map each trigger type
 * either to the ExecuteEvents functor that runs its handler interface or to the lookup of the
 * nearest object that handles it, and ExecuteHierarchy joins the two. Beside that the class offers
 * get-or-add component helpers, passthroughs to pointer helpers and a slash-separated object path
 * for logs.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.UI.uGUI
{
	/// <summary>
	/// ExecuteEvents by event trigger type rather than by handler interface.
	/// </summary>
	public static class ExecuteEventsTools
	{
		public static bool Execute(GameObject target, BaseEventData eventData, EventTriggerType eventID)
		{
			// Returns the bool from ExecuteEvents.Execute for the matching functor. Only a value
			// not named in these cases reaches the default throw, so a type added here needs the
			// same case in GetEventHandler.
			switch (eventID)
			{
				case EventTriggerType.PointerEnter: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerEnterHandler);
				case EventTriggerType.PointerExit: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerExitHandler);
				case EventTriggerType.PointerDown: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerDownHandler);
				case EventTriggerType.PointerUp: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerUpHandler);
				case EventTriggerType.PointerClick: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerClickHandler);
				case EventTriggerType.InitializePotentialDrag: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.initializePotentialDrag);
				case EventTriggerType.BeginDrag: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.beginDragHandler);
				case EventTriggerType.Drag: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.dragHandler);
				case EventTriggerType.EndDrag: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.endDragHandler);
				case EventTriggerType.Drop: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.dropHandler);
				case EventTriggerType.Scroll: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.scrollHandler);
				case EventTriggerType.UpdateSelected: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.updateSelectedHandler);
				case EventTriggerType.Select: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.selectHandler);
				case EventTriggerType.Deselect: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.deselectHandler);
				case EventTriggerType.Move: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.moveHandler);
				case EventTriggerType.Submit: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.submitHandler);
				case EventTriggerType.Cancel: return ExecuteEvents.Execute(target, eventData, ExecuteEvents.cancelHandler);
				default: throw new ArgumentOutOfRangeException("eventID", eventID, null);
			}
		}

		/// <summary>
		/// Runs the event on the first object from root upwards that handles it, and returns that
		/// object, or null.
		/// </summary>
		public static GameObject ExecuteHierarchy(GameObject root, BaseEventData eventData, EventTriggerType eventID)
		{
			// The lookup starts at root and climbs through its parents, so a click on a child
			// image can reach a button above it. Null means no object on that path handles the
			// type.
			var handler = GetEventHandler(root, eventID);
			if (handler == null)
			{
				return null;
			}

			// The bool from Execute is dropped; callers learn only which object got the event.
			Execute(handler, eventData, eventID);
			return handler;
		}

		public static T RequireComponent<T>(GameObject gameObject) where T : Component
		{
			if (!gameObject)
			{
				return null;
			}

			var result = gameObject.GetComponent<T>();
			// The truth test treats a missing or destroyed component as absent, and one is added
			// then. A null or destroyed object has already returned null above.
			return result ? result : gameObject.AddComponent<T>();
		}

		public static T RequireComponent<T>(Component component) where T : Component
		{
			// A null or destroyed component gives null instead of reaching its gameObject.
			return component ? RequireComponent<T>(component.gameObject) : null;
		}

		public static T TryComponent<T>(GameObject gameObject) where T : Component
		{
			// Never adds a component; a null or destroyed object gives null.
			return gameObject ? gameObject.GetComponent<T>() : null;
		}

		public static bool IsLeftMouse(PointerEventData eventData)
		{
			return BRARIMEX.Utility.uGUITools.IsLeftMouse(eventData);
		}

		public static Vector2 GetTotalDelta(PointerEventData eventData)
		{
			return BRARIMEX.Utility.uGUITools.GetTotalDelta(eventData);
		}

		/// <summary>
		/// The path of names from the scene root down to the object, for logs.
		/// </summary>
		public static string GetHierarchy(UnityEngine.Object target)
		{
			var gameObject = target as GameObject;
			// A GameObject gives its own transform and a Component the transform it sits on.
			// Anything else, or a destroyed object, ends in the text "null".
			var transform = gameObject ? gameObject.transform : (target as Component) ? ((Component)target).transform : null;
			if (!transform)
			{
				return "null";
			}

			var path = transform.name;
			// Each parent's name is put in front, so a Button under Panel under Canvas gives
			// "Canvas/Panel/Button"; the scene name is not part of the path.
			for (var parent = transform.parent; parent; parent = parent.parent)
			{
				path = parent.name + "/" + path;
			}

			return path;
		}

		public static GameObject GetEventHandler(GameObject root, EventTriggerType eventID)
		{
			// Asks ExecuteEvents.GetEventHandler for the handler interface that belongs to the
			// trigger type. Values not named here throw ArgumentOutOfRangeException, as in
			// Execute.
			switch (eventID)
			{
				case EventTriggerType.PointerEnter: return ExecuteEvents.GetEventHandler<IPointerEnterHandler>(root);
				case EventTriggerType.PointerExit: return ExecuteEvents.GetEventHandler<IPointerExitHandler>(root);
				case EventTriggerType.PointerDown: return ExecuteEvents.GetEventHandler<IPointerDownHandler>(root);
				case EventTriggerType.PointerUp: return ExecuteEvents.GetEventHandler<IPointerUpHandler>(root);
				case EventTriggerType.PointerClick: return ExecuteEvents.GetEventHandler<IPointerClickHandler>(root);
				case EventTriggerType.InitializePotentialDrag: return ExecuteEvents.GetEventHandler<IInitializePotentialDragHandler>(root);
				case EventTriggerType.BeginDrag: return ExecuteEvents.GetEventHandler<IBeginDragHandler>(root);
				case EventTriggerType.Drag: return ExecuteEvents.GetEventHandler<IDragHandler>(root);
				case EventTriggerType.EndDrag: return ExecuteEvents.GetEventHandler<IEndDragHandler>(root);
				case EventTriggerType.Drop: return ExecuteEvents.GetEventHandler<IDropHandler>(root);
				case EventTriggerType.Scroll: return ExecuteEvents.GetEventHandler<IScrollHandler>(root);
				case EventTriggerType.UpdateSelected: return ExecuteEvents.GetEventHandler<IUpdateSelectedHandler>(root);
				case EventTriggerType.Select: return ExecuteEvents.GetEventHandler<ISelectHandler>(root);
				case EventTriggerType.Deselect: return ExecuteEvents.GetEventHandler<IDeselectHandler>(root);
				case EventTriggerType.Move: return ExecuteEvents.GetEventHandler<IMoveHandler>(root);
				case EventTriggerType.Submit: return ExecuteEvents.GetEventHandler<ISubmitHandler>(root);
				case EventTriggerType.Cancel: return ExecuteEvents.GetEventHandler<ICancelHandler>(root);
				default: throw new ArgumentOutOfRangeException("eventID", eventID, null);
			}
		}
	}
}
