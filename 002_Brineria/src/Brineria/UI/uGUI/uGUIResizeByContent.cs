/*
 * Resizes a container to a separate content rect along each enabled axis, plus a per-axis offset:
 * width is the horizontal span of the content's active RectTransform children, height is the
 * content's own height. In play mode, changes mark this transform for a layout rebuild that calls
 * SetLayoutHorizontal and SetLayoutVertical; in edit mode SetDirty fits the axes at once, vertical
 * first.
 */
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
	[ExecuteInEditMode]
	public class uGUIResizeByContent : UIBehaviour, ILayoutController
	{
		protected uGUIResizeByContent()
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

		public bool HorizontalFit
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
		protected bool horizontalFit;

		public bool VerticalFit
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
		protected bool verticalFit;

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
			if (Application.isPlaying)
			{
				LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
			}
			else
			{
				UpdateLayouts();
			}
		}
		protected void UpdateLayouts()
		{
			if (verticalFit)
			{
				SetLayoutVertical();
			}
			if (horizontalFit)
			{
				SetLayoutHorizontal();
			}
		}

		/// <summary>
		/// The content's layout controller, if any, is rebuilt first so child sizes are current
		/// before measuring; axis 0 and 1 map to RectTransform.Axis Horizontal and Vertical.
		/// </summary>
		private void HandleSelfFittingAlongAxis(int axis)
		{
			if (!Container || !content)
			{
				return;
			}

			bool fitting = ((axis == 0) ? horizontalFit : verticalFit);
			if (!fitting)
			{
				// Keep a current size.
				return;
			}

			uGUITools.TryRebuild(content.TryComponent<ILayoutController>());

			float size = GetSize(content, axis);
			size += (axis == 0 ? offset.x : offset.y);

			Container.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}

		private static float GetSize(RectTransform rect, int axis)
		{
			if (!rect || !rect.gameObject.activeInHierarchy)
			{
				return 0;
			}

			switch (axis)
			{
			// Each child's local rect is shifted by its anchored x and the union taken: a child at
			// -50..50 and one at -20..20 with anchored x 100 give -50..120, a width of 170. With
			// no active children, min stays at float.MaxValue and max at float.MinValue, and the
			// negative difference is clamped to 0.
			case 0:
				{
					float min = float.MaxValue, max = float.MinValue;
					for (int i = 0, count = rect.childCount; i < count; i++)
					{
						var child = rect.GetChild(i) as RectTransform;
						if (child == null)
						{
							continue;
						}
						if (!child.gameObject.activeInHierarchy)
						{
							continue;
						}

						var bounds = child.rect;
						bounds.x += child.anchoredPosition.x;

						min = Mathf.Min(min, bounds.xMin);
						max = Mathf.Max(max, bounds.xMax);
					}

					return Mathf.Max(0, max - min);
				}
			// Height is the content's current height; children are not measured on this axis.
			case 1:
				{
					return rect.rect.size.y;
				}
			default:
				return 0;
			}
		}
	}
}
