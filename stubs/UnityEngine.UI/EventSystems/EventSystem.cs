// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static EventSystem s_Current;

		private static System.Comparison<RaycastResult> s_RaycastComparer = RaycastComparer;

		private BaseInputModule m_CurrentInputModule;
		private GameObject m_CurrentSelected;
		private bool m_SelectionGuard;

		/// <summary>
		/// This stub keeps one slot, filled only while it is empty; Unity returns the first of all
		/// enabled event systems, so disabling it brings another forward.
		/// </summary>
		public static EventSystem current
		{
			get { return s_Current; }
			set { s_Current = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public BaseInputModule currentInputModule
		{
			get
			{
				if (m_CurrentInputModule == null)
					m_CurrentInputModule = GetComponent<BaseInputModule>();
				return m_CurrentInputModule;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			// A re-entrant call returns silently here; Unity logs an error first.
			if (m_SelectionGuard || selected == m_CurrentSelected)
				return;

			m_SelectionGuard = true;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		private static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
		{
			// Unity compares the raycasters' camera depths before these priorities; this stub does
			// not.
			if (lhs.module != rhs.module)
			{
				if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
					return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
				if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
					return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
			}

			if (lhs.sortingLayer != rhs.sortingLayer)
				return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
			if (lhs.sortingOrder != rhs.sortingOrder)
				return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
			if (lhs.depth != rhs.depth)
				return rhs.depth.CompareTo(lhs.depth);
			if (lhs.distance != rhs.distance)
				return lhs.distance.CompareTo(rhs.distance);
			return lhs.index.CompareTo(rhs.index);
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var raycasters = BaseRaycaster.active;
			for (var i = 0; i < raycasters.Count; i++)
			{
				var raycaster = raycasters[i];
				if (raycaster == null || !raycaster.IsActive())
					continue;
				raycaster.Raycast(eventData, raycastResults);
			}
			raycastResults.Sort(s_RaycastComparer);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (s_Current == null)
				s_Current = this;
		}

		protected override void OnDisable()
		{
			if (s_Current == this)
				s_Current = null;
			base.OnDisable();
		}

		public override string ToString()
		{
			return "<b>Selected:</b>" + currentSelectedGameObject;
		}
	}
}
