// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		[SerializeField]
		private bool m_IgnoreLayout;

		[SerializeField]
		private float m_MinWidth = -1;

		[SerializeField]
		private float m_MinHeight = -1;

		[SerializeField]
		private float m_PreferredWidth = -1;

		[SerializeField]
		private float m_PreferredHeight = -1;

		[SerializeField]
		private float m_FlexibleWidth = -1;

		[SerializeField]
		private float m_FlexibleHeight = -1;

		public virtual bool ignoreLayout
		{
			get { return m_IgnoreLayout; }
			set { m_IgnoreLayout = value; }
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth
		{
			get { return m_MinWidth; }
			set { m_MinWidth = value; }
		}

		public virtual float minHeight
		{
			get { return m_MinHeight; }
			set { m_MinHeight = value; }
		}

		public virtual float preferredWidth
		{
			get { return m_PreferredWidth; }
			set { m_PreferredWidth = value; }
		}

		public virtual float preferredHeight
		{
			get { return m_PreferredHeight; }
			set { m_PreferredHeight = value; }
		}

		public virtual float flexibleWidth
		{
			get { return m_FlexibleWidth; }
			set { m_FlexibleWidth = value; }
		}

		public virtual float flexibleHeight
		{
			get { return m_FlexibleHeight; }
			set { m_FlexibleHeight = value; }
		}

		public virtual int layoutPriority
		{
			get { return 1; }
		}
	}

	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
	{
		[SerializeField]
		protected RectOffset m_Padding = new RectOffset();

		[SerializeField]
		protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		private Vector2 m_TotalMinSize = Vector2.zero;
		private Vector2 m_TotalPreferredSize = Vector2.zero;
		private Vector2 m_TotalFlexibleSize = Vector2.zero;

		public RectOffset padding
		{
			get { return m_Padding; }
			set { m_Padding = value; }
		}

		public TextAnchor childAlignment
		{
			get { return m_ChildAlignment; }
			set { m_ChildAlignment = value; }
		}

		protected RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		protected List<RectTransform> rectChildren
		{
			// The list is built anew on every read here, whereas Unity caches it in
			// CalculateLayoutInputHorizontal, which is empty in this stub.
			get
			{
				var children = new List<RectTransform>();
				var t = transform;
				for (var i = 0; i < t.childCount; i++)
				{
					var child = t.GetChild(i) as RectTransform;
					if (child == null || !child.gameObject.activeInHierarchy)
						continue;
					var ignorer = child.GetComponent<LayoutElement>();
					if (ignorer != null && ignorer.isActiveAndEnabled && ignorer.ignoreLayout)
						continue;
					children.Add(child);
				}
				return children;
			}
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public abstract void CalculateLayoutInputVertical();

		public virtual float minWidth { get { return GetTotalMinSize(0); } }

		public virtual float preferredWidth { get { return GetTotalPreferredSize(0); } }

		public virtual float flexibleWidth { get { return GetTotalFlexibleSize(0); } }

		public virtual float minHeight { get { return GetTotalMinSize(1); } }

		public virtual float preferredHeight { get { return GetTotalPreferredSize(1); } }

		public virtual float flexibleHeight { get { return GetTotalFlexibleSize(1); } }

		public virtual int layoutPriority { get { return 0; } }

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();

		protected float GetTotalMinSize(int axis)
		{
			return m_TotalMinSize[axis];
		}

		protected float GetTotalPreferredSize(int axis)
		{
			return m_TotalPreferredSize[axis];
		}

		protected float GetTotalFlexibleSize(int axis)
		{
			return m_TotalFlexibleSize[axis];
		}

		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			var requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
			var availableSpace = rectTransform.rect.size[axis];
			var surplusSpace = availableSpace - requiredSpace;
			var alignmentOnAxis = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
			return (axis == 0 ? padding.left : padding.top) + surplusSpace * alignmentOnAxis;
		}

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			m_TotalMinSize[axis] = totalMin;
			m_TotalPreferredSize[axis] = totalPreferred;
			m_TotalFlexibleSize[axis] = totalFlexible;
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null)
				return;
			rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField]
		protected float m_Spacing;

		[SerializeField]
		protected bool m_ChildForceExpandWidth = true;

		[SerializeField]
		protected bool m_ChildForceExpandHeight = true;

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}

		public bool childForceExpandWidth
		{
			get { return m_ChildForceExpandWidth; }
			set { m_ChildForceExpandWidth = value; }
		}

		public bool childForceExpandHeight
		{
			get { return m_ChildForceExpandHeight; }
			set { m_ChildForceExpandHeight = value; }
		}
	}

	/// <summary>
	/// Every layout step is empty here, so children are never sized or placed, and the group's min,
	/// preferred and flexible sizes stay zero. Unity's VerticalLayoutGroup computes and applies
	/// them.
	/// </summary>
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
		}

		public override void CalculateLayoutInputVertical()
		{
		}

		public override void SetLayoutHorizontal()
		{
		}

		public override void SetLayoutVertical()
		{
		}
	}

	/// <summary>
	/// This stub has no fit-mode fields and its layout methods are empty, so it never resizes its
	/// rect, unlike Unity's ContentSizeFitter.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		public virtual void SetLayoutHorizontal()
		{
		}

		public virtual void SetLayoutVertical()
		{
		}
	}

	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
		}

		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
		}

		public static float GetFlexibleSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
		}

		public static float GetMinWidth(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.minWidth, 0);
		}

		public static float GetPreferredWidth(RectTransform rect)
		{
			return Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0), GetLayoutProperty(rect, e => e.preferredWidth, 0));
		}

		public static float GetFlexibleWidth(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.flexibleWidth, 0);
		}

		public static float GetMinHeight(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.minHeight, 0);
		}

		public static float GetPreferredHeight(RectTransform rect)
		{
			return Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0), GetLayoutProperty(rect, e => e.preferredHeight, 0));
		}

		public static float GetFlexibleHeight(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.flexibleHeight, 0);
		}

		public static float GetLayoutProperty(RectTransform rect, System.Func<ILayoutElement, float> property, float defaultValue)
		{
			if (rect == null)
				return 0;
			var min = defaultValue;
			var maxPriority = int.MinValue;
			foreach (var component in rect.GetComponents<Component>())
			{
				var layoutComp = component as ILayoutElement;
				if (layoutComp == null)
					continue;
				var behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
					continue;

				var priority = layoutComp.layoutPriority;
				if (priority < maxPriority)
					continue;
				var prop = property(layoutComp);
				if (prop < 0)
					continue;

				if (priority > maxPriority)
				{
					min = prop;
					maxPriority = priority;
				}
				else if (prop > min)
				{
					min = prop;
				}
			}
			return min;
		}
	}
}
