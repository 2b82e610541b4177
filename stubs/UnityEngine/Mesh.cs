// Stand-in for the Unity engine (UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private readonly List<Vector3> m_Vertices = new List<Vector3>();
		private readonly List<Vector3> m_Normals = new List<Vector3>();
		private readonly List<Vector4> m_Tangents = new List<Vector4>();
		private readonly List<Color> m_Colors = new List<Color>();
		private readonly Dictionary<int, List<Vector4>> m_UVs = new Dictionary<int, List<Vector4>>();
		private readonly Dictionary<int, List<int>> m_Triangles = new Dictionary<int, List<int>>();

		public Bounds bounds { get; set; }

		public Vector3[] vertices
		{
			get { return m_Vertices.ToArray(); }
			set { SetVertices(new List<Vector3>(value)); }
		}

		public int[] triangles
		{
			get
			{
				List<int> list;
				// Only submesh 0 is returned, unlike Unity, where this array holds the triangles
				// of all submeshes.
				return m_Triangles.TryGetValue(0, out list) ? list.ToArray() : new int[0];
			}
			// Only submesh 0 is replaced and any other submeshes stay, whereas assigning triangles
			// in Unity leaves a single submesh.
			set { SetTriangles(new List<int>(value), 0); }
		}

		public void Clear()
		{
			m_Vertices.Clear();
			m_Normals.Clear();
			m_Tangents.Clear();
			m_Colors.Clear();
			m_UVs.Clear();
			m_Triangles.Clear();
			bounds = new Bounds();
		}

		public void SetVertices(List<Vector3> inVertices)
		{
			m_Vertices.Clear();
			m_Vertices.AddRange(inVertices);
			RecalculateBounds();
		}

		public void SetNormals(List<Vector3> inNormals)
		{
			m_Normals.Clear();
			m_Normals.AddRange(inNormals);
		}

		public void SetTangents(List<Vector4> inTangents)
		{
			m_Tangents.Clear();
			m_Tangents.AddRange(inTangents);
		}

		public void SetColors(List<Color> inColors)
		{
			m_Colors.Clear();
			m_Colors.AddRange(inColors);
		}

		public void SetColors(List<Color32> inColors)
		{
			m_Colors.Clear();
			foreach (var c in inColors)
				m_Colors.Add(c);
		}

		public void SetUVs(int channel, List<Vector2> uvs)
		{
			var list = new List<Vector4>(uvs.Count);
			foreach (var uv in uvs)
				list.Add(new Vector4(uv.x, uv.y, 0f, 0f));
			m_UVs[channel] = list;
		}

		public void SetUVs(int channel, List<Vector3> uvs)
		{
			var list = new List<Vector4>(uvs.Count);
			foreach (var uv in uvs)
				list.Add(new Vector4(uv.x, uv.y, uv.z, 0f));
			m_UVs[channel] = list;
		}

		public void SetUVs(int channel, List<Vector4> uvs)
		{
			m_UVs[channel] = new List<Vector4>(uvs);
		}

		public void SetTriangles(List<int> inTriangles, int submesh)
		{
			// Indices are stored without a check, where Unity rejects triangles that refer to
			// vertices beyond the vertex count.
			m_Triangles[submesh] = new List<int>(inTriangles);
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Count == 0)
			{
				bounds = new Bounds();
				return;
			}
			var b = new Bounds(m_Vertices[0], Vector3.zero);
			for (var i = 1; i < m_Vertices.Count; i++)
				b.Encapsulate(m_Vertices[i]);
			bounds = b;
		}
	}
}
