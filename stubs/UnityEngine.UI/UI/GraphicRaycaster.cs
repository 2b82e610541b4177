// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects
		{
			None = 0,
			TwoD = 1,
			ThreeD = 2,
			All = 3
		}

		[SerializeField]
		private bool m_IgnoreReversedGraphics = true;

		[SerializeField]
		private BlockingObjects m_BlockingObjects = BlockingObjects.None;

		private Canvas m_Canvas;

		public bool ignoreReversedGraphics
		{
			get { return m_IgnoreReversedGraphics; }
			set { m_IgnoreReversedGraphics = value; }
		}

		public BlockingObjects blockingObjects
		{
			get { return m_BlockingObjects; }
			set { m_BlockingObjects = value; }
		}

		private Canvas canvas
		{
			get
			{
				if (m_Canvas == null)
					m_Canvas = GetComponent<Canvas>();
				return m_Canvas;
			}
		}

		public override int sortOrderPriority
		{
			get
			{
				if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay)
					return canvas.sortingOrder;
				return base.sortOrderPriority;
			}
		}

		public override int renderOrderPriority
		{
			get { return base.renderOrderPriority; }
		}

		public override Camera eventCamera
		{
			get
			{
				if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay || (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null))
					return null;
				return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
			}
		}

		/// <summary>
		/// Hits are tested only against the rect's screen bounds, depth is the list index and the
		/// hits are not sorted. Unity's GraphicRaycaster also applies blockingObjects and
		/// ignoreReversedGraphics, uses each graphic's depth and sorts hits by it.
		/// </summary>
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			if (canvas == null)
				return;

			var graphics = GraphicRegistry.GetGraphicsForCanvas(canvas);
			var cam = eventCamera;
			for (var i = 0; i < graphics.Count; ++i)
			{
				var graphic = graphics[i];
				if (graphic == null || !graphic.raycastTarget || !graphic.isActiveAndEnabled)
					continue;

				var corners = new Vector3[4];
				graphic.rectTransform.GetWorldCorners(corners);
				var min = RectTransformUtility.WorldToScreenPoint(cam, corners[0]);
				var max = RectTransformUtility.WorldToScreenPoint(cam, corners[2]);
				var p = eventData.position;
				if (p.x < Mathf.Min(min.x, max.x) || p.x > Mathf.Max(min.x, max.x) || p.y < Mathf.Min(min.y, max.y) || p.y > Mathf.Max(min.y, max.y))
					continue;

				resultAppendList.Add(new RaycastResult
				{
					gameObject = graphic.gameObject,
					module = this,
					index = resultAppendList.Count,
					depth = i,
					sortingOrder = canvas.sortingOrder,
					screenPosition = p
				});
			}
		}
	}
}
