// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Edge
		{
			Left,
			Right,
			Top,
			Bottom
		}

		public enum Axis
		{
			Horizontal,
			Vertical
		}

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition;
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		Rect ParentRect
		{
			get { return m_Parent is RectTransform parentRect ? parentRect.rect : new Rect(0f, 0f, 0f, 0f); }
		}

		Vector2 AnchorReference
		{
			get
			{
				Rect p = ParentRect;
				return new Vector2(
					p.xMin + p.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
					p.yMin + p.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
			}
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 reference = AnchorReference;
			return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
		}

		internal override void SetLocalPosition(Vector3 value)
		{
			Vector2 reference = AnchorReference;
			m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
			m_LocalPosition = value;
		}

		internal override void OnParentChanged()
		{
			if (gameObject.activeInHierarchy) EngineLoop.SendToTree(gameObject, "OnRectTransformDimensionsChange");
		}

		public Rect rect
		{
			get
			{
				Rect p = ParentRect;
				var size = new Vector2(p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
			set
			{
				m_AnchoredPosition = new Vector2(value.x, value.y);
				m_LocalPosition.z = value.z;
			}
		}

		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_SizeDelta -= offset;
				m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_SizeDelta += offset;
				m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			// A null array or one shorter than four throws here, whereas Unity logs an error and
			// returns without filling anything.
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			Matrix4x4 matrix = localToWorldMatrix;
			for (int i = 0; i < 4; i++) fourCornersArray[i] = matrix.MultiplyPoint3x4(fourCornersArray[i]);
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Rect p = ParentRect;
			float parentSize = i == 0 ? p.width : p.height;
			Vector2 sd = m_SizeDelta;
			sd[i] = size - parentSize * (m_AnchorMax[i] - m_AnchorMin[i]);
			m_SizeDelta = sd;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int i = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 min = m_AnchorMin, max = m_AnchorMax, sd = m_SizeDelta, ap = m_AnchoredPosition;
			min[i] = anchor;
			max[i] = anchor;
			sd[i] = size;
			ap[i] = end ? -inset - size * (1f - m_Pivot[i]) : inset + size * m_Pivot[i];
			m_AnchorMin = min;
			m_AnchorMax = max;
			m_SizeDelta = sd;
			m_AnchoredPosition = ap;
		}
	}
}
