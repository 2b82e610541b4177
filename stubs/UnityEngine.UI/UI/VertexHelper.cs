// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		private readonly List<int> m_Indices = new List<int>();

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			var v = UIVertex.simpleVert;
			v.position = position;
			v.color = color;
			v.uv0 = uv0;
			m_Vertices.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			for (var i = 0; i < m_Indices.Count; i++)
				stream.Add(m_Vertices[m_Indices[i]]);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			for (var i = 0; i < verts.Count; i++)
			{
				m_Indices.Add(m_Vertices.Count);
				m_Vertices.Add(verts[i]);
			}
		}
	}
}
