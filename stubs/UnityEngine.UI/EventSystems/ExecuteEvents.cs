// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Unity's ExecuteEvents also offers ExecuteHierarchy, which this stub does not provide.
	/// </summary>
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			if ((data as T) == null)
				throw new System.ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data.GetType(), typeof(T)));
			return data as T;
		}

		private static EventFunction<IPointerEnterHandler> s_PointerEnterHandler = Execute;

		private static void Execute(IPointerEnterHandler handler, BaseEventData eventData)
		{
			handler.OnPointerEnter(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler
		{
			get { return s_PointerEnterHandler; }
		}

		private static EventFunction<IPointerExitHandler> s_PointerExitHandler = Execute;

		private static void Execute(IPointerExitHandler handler, BaseEventData eventData)
		{
			handler.OnPointerExit(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IPointerExitHandler> pointerExitHandler
		{
			get { return s_PointerExitHandler; }
		}

		private static EventFunction<IPointerDownHandler> s_PointerDownHandler = Execute;

		private static void Execute(IPointerDownHandler handler, BaseEventData eventData)
		{
			handler.OnPointerDown(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IPointerDownHandler> pointerDownHandler
		{
			get { return s_PointerDownHandler; }
		}

		private static EventFunction<IPointerUpHandler> s_PointerUpHandler = Execute;

		private static void Execute(IPointerUpHandler handler, BaseEventData eventData)
		{
			handler.OnPointerUp(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IPointerUpHandler> pointerUpHandler
		{
			get { return s_PointerUpHandler; }
		}

		private static EventFunction<IPointerClickHandler> s_PointerClickHandler = Execute;

		private static void Execute(IPointerClickHandler handler, BaseEventData eventData)
		{
			handler.OnPointerClick(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IPointerClickHandler> pointerClickHandler
		{
			get { return s_PointerClickHandler; }
		}

		private static EventFunction<IInitializePotentialDragHandler> s_InitializePotentialDragHandler = Execute;

		private static void Execute(IInitializePotentialDragHandler handler, BaseEventData eventData)
		{
			handler.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag
		{
			get { return s_InitializePotentialDragHandler; }
		}

		private static EventFunction<IBeginDragHandler> s_BeginDragHandler = Execute;

		private static void Execute(IBeginDragHandler handler, BaseEventData eventData)
		{
			handler.OnBeginDrag(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IBeginDragHandler> beginDragHandler
		{
			get { return s_BeginDragHandler; }
		}

		private static EventFunction<IDragHandler> s_DragHandler = Execute;

		private static void Execute(IDragHandler handler, BaseEventData eventData)
		{
			handler.OnDrag(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IDragHandler> dragHandler
		{
			get { return s_DragHandler; }
		}

		private static EventFunction<IEndDragHandler> s_EndDragHandler = Execute;

		private static void Execute(IEndDragHandler handler, BaseEventData eventData)
		{
			handler.OnEndDrag(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IEndDragHandler> endDragHandler
		{
			get { return s_EndDragHandler; }
		}

		private static EventFunction<IDropHandler> s_DropHandler = Execute;

		private static void Execute(IDropHandler handler, BaseEventData eventData)
		{
			handler.OnDrop(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IDropHandler> dropHandler
		{
			get { return s_DropHandler; }
		}

		private static EventFunction<IScrollHandler> s_ScrollHandler = Execute;

		private static void Execute(IScrollHandler handler, BaseEventData eventData)
		{
			handler.OnScroll(ValidateEventData<PointerEventData>(eventData));
		}

		public static EventFunction<IScrollHandler> scrollHandler
		{
			get { return s_ScrollHandler; }
		}

		private static EventFunction<IUpdateSelectedHandler> s_UpdateSelectedHandler = Execute;

		private static void Execute(IUpdateSelectedHandler handler, BaseEventData eventData)
		{
			handler.OnUpdateSelected(eventData);
		}

		public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler
		{
			get { return s_UpdateSelectedHandler; }
		}

		private static EventFunction<ISelectHandler> s_SelectHandler = Execute;

		private static void Execute(ISelectHandler handler, BaseEventData eventData)
		{
			handler.OnSelect(eventData);
		}

		public static EventFunction<ISelectHandler> selectHandler
		{
			get { return s_SelectHandler; }
		}

		private static EventFunction<IDeselectHandler> s_DeselectHandler = Execute;

		private static void Execute(IDeselectHandler handler, BaseEventData eventData)
		{
			handler.OnDeselect(eventData);
		}

		public static EventFunction<IDeselectHandler> deselectHandler
		{
			get { return s_DeselectHandler; }
		}

		private static EventFunction<IMoveHandler> s_MoveHandler = Execute;

		private static void Execute(IMoveHandler handler, BaseEventData eventData)
		{
			handler.OnMove(ValidateEventData<AxisEventData>(eventData));
		}

		public static EventFunction<IMoveHandler> moveHandler
		{
			get { return s_MoveHandler; }
		}

		private static EventFunction<ISubmitHandler> s_SubmitHandler = Execute;

		private static void Execute(ISubmitHandler handler, BaseEventData eventData)
		{
			handler.OnSubmit(eventData);
		}

		public static EventFunction<ISubmitHandler> submitHandler
		{
			get { return s_SubmitHandler; }
		}

		private static EventFunction<ICancelHandler> s_CancelHandler = Execute;

		private static void Execute(ICancelHandler handler, BaseEventData eventData)
		{
			handler.OnCancel(eventData);
		}

		public static EventFunction<ICancelHandler> cancelHandler
		{
			get { return s_CancelHandler; }
		}

		private static void GetEventList<T>(GameObject go, IList<IEventSystemHandler> results) where T : IEventSystemHandler
		{
			results.Clear();
			if (go == null || !go.activeInHierarchy)
				return;

			var components = go.GetComponents<Component>();
			for (var i = 0; i < components.Length; i++)
			{
				var component = components[i];
				if (!(component is T))
					continue;
				var behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
					continue;
				results.Add((IEventSystemHandler)component);
			}
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var handlers = new List<IEventSystemHandler>();
			GetEventList<T>(target, handlers);

			for (var i = 0; i < handlers.Count; i++)
			{
				try
				{
					functor((T)handlers[i], eventData);
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
				}
			}

			return handlers.Count > 0;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			var handlers = new List<IEventSystemHandler>();
			GetEventList<T>(go, handlers);
			return handlers.Count > 0;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (var t = root == null ? null : root.transform; t != null; t = t.parent)
			{
				if (CanHandleEvent<T>(t.gameObject))
					return t.gameObject;
			}
			return null;
		}
	}
}
