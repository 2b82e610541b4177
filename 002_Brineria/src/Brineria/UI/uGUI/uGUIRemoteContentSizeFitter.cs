/*
 * Resizes a container, by default this object's own RectTransform, to fit a separate content rect
 * along each axis whose fit mode is MinSize or PreferredSize, plus a per-axis offset. Changes to
 * fit modes, enabling, disabling, child changes and own size changes mark this transform for a
 * layout rebuild, and the layout system then calls SetLayoutHorizontal and SetLayoutVertical, each
 * fitting one axis.
 */
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
	[ExecuteInEditMode]
	public class uGUIRemoteContentSizeFitter : UIBehaviour, ILayoutController
	{
		protected uGUIRemoteContentSizeFitter()
		{
		}

		protected RectTransform rectTransform;
		/// <summary>
		/// Uses the assigned container, else this object's own RectTransform, cached in
		/// rectTransform after the first lookup.
		/// </summary>
		public RectTransform Container
		{
			get
			{
				if (container)
				{
					return container;
				}
				if (rectTransform)
				{
					return rectTransform;
				}
				return rectTransform = transform as RectTransform;
			}
			set { container = value; }
		}
		[SerializeField]
		protected RectTransform container;

		public RectTransform Content
		{
			get { return content; }
			set { content = value; }
		}
		[SerializeField]
		protected RectTransform content;

		public Vector2 Offset
		{
			get { return offset; }
			set { offset = value; }
		}
		[SerializeField]
		protected Vector2 offset;

		public ContentSizeFitter.FitMode HorizontalFit
		{
			get { return horizontalFit; }
			set
			{
				if (Property.Set(ref horizontalFit, value))
				{
					SetDirty();
				}
			}
		}
		[SerializeField]
		protected ContentSizeFitter.FitMode horizontalFit;

		public ContentSizeFitter.FitMode VerticalFit
		{
			get { return verticalFit; }
			set
			{
				if (Property.Set(ref verticalFit, value))
				{
					SetDirty();
				}
			}
		}
		[SerializeField]
		protected ContentSizeFitter.FitMode verticalFit;

		public virtual void SetLayoutHorizontal()
		{
			HandleSelfFittingAlongAxis(0);
		}
		public virtual void SetLayoutVertical()
		{
			HandleSelfFittingAlongAxis(1);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			SetDirty();
		}

		protected virtual void OnTransformChildrenChanged()
		{
			SetDirty();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();
			SetDirty();
		}
		[ContextMenu("Set Dirty")]
		public void SetDirty()
		{
			LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
		}
		/// <summary>
		/// Fits vertical before horizontal and skips unconstrained axes, doing directly what a
		/// layout rebuild would do.
		/// </summary>
		protected void UpdateLayouts()
		{
			if (verticalFit != ContentSizeFitter.FitMode.Unconstrained)
			{
				SetLayoutVertical();
			}
			if (horizontalFit != ContentSizeFitter.FitMode.Unconstrained)
			{
				SetLayoutHorizontal();
			}
		}

		/// <summary>
		/// Axis 0 is horizontal and 1 vertical, matching RectTransform.Axis for the cast below. The
		/// content's own layout controller is rebuilt first so its min or preferred size is
		/// current; a preferred width of 120 with offset.x 10 makes the container 130 wide.
		/// </summary>
		private void HandleSelfFittingAlongAxis(int axis)
		{
			if (!Container || !content)
			{
				return;
			}

			ContentSizeFitter.FitMode fitting = ((axis == 0) ? horizontalFit : verticalFit);
			if (fitting == ContentSizeFitter.FitMode.Unconstrained)
			{
				// Keep a current size.
				return;
			}

			uGUITools.TryRebuild(content.GetComponent(typeof(ILayoutController)) as ILayoutController);

			float size = GetSize(content, axis, fitting);
			size += (axis == 0 ? offset.x : offset.y);

			Container.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}

		/// <summary>
		/// Missing or inactive content measures 0, leaving the container at just the offset; any
		/// mode other than MinSize or PreferredSize also gives 0.
		/// </summary>
		private static float GetSize(RectTransform rect, int axis, ContentSizeFitter.FitMode mode)
		{
			if (rect && rect.gameObject.activeInHierarchy)
			{
				switch (mode)
				{
				case ContentSizeFitter.FitMode.MinSize:
					{
						return uGUITools.GetMinSize(rect, axis);
					}
				case ContentSizeFitter.FitMode.PreferredSize:
					{
						return uGUITools.GetPreferredSize(rect, axis);
					}
				}
			}

			return 0;
		}
	}
}
