// Stand-in for Unity's UI package (UnityEngine.UI).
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

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public abstract void CalculateLayoutInputVertical();

		public virtual float minWidth { get { return 0; } }

		public virtual float preferredWidth { get { return 0; } }

		public virtual float flexibleWidth { get { return 0; } }

		public virtual float minHeight { get { return 0; } }

		public virtual float preferredHeight { get { return 0; } }

		public virtual float flexibleHeight { get { return 0; } }

		public virtual int layoutPriority { get { return 0; } }

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField]
		protected float m_Spacing;

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}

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

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		[SerializeField]
		protected FitMode m_HorizontalFit = FitMode.Unconstrained;

		[SerializeField]
		protected FitMode m_VerticalFit = FitMode.Unconstrained;

		public FitMode horizontalFit
		{
			get { return m_HorizontalFit; }
			set { m_HorizontalFit = value; }
		}

		public FitMode verticalFit
		{
			get { return m_VerticalFit; }
			set { m_VerticalFit = value; }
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
