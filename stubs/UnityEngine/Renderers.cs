// Stand-in for the Unity engine (UnityEngine).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum SkinQuality
	{
		Auto = 0,
		Bone1 = 1,
		Bone2 = 2,
		Bone4 = 4
	}

	public class Renderer : Component
	{
		private Material[] m_SharedMaterials = new Material[0];
		private bool m_InstancedMaterials;

		public bool enabled { get; set; } = true;

		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		public bool receiveShadows { get; set; } = true;

		public bool isVisible
		{
			// Always false here, whereas Unity reports whether any camera renders this renderer.
			get { return false; }
		}

		public Bounds localBounds { get; set; }

		public Bounds bounds
		{
			get
			{
				var local = localBounds;
				var t = transform;
				var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
				var e = local.extents;
				for (var i = 0; i < 8; i++)
				{
					var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					b.Encapsulate(t.TransformPoint(local.center + corner));
				}
				return b;
			}
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set
			{
				m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
				m_InstancedMaterials = false;
			}
		}

		public Material material
		{
			get
			{
				var all = materials;
				return all.Length > 0 ? all[0] : null;
			}
			set
			{
				sharedMaterial = value;
				m_InstancedMaterials = true;
			}
		}

		public Material[] materials
		{
			get
			{
				if (!m_InstancedMaterials)
				{
					for (var i = 0; i < m_SharedMaterials.Length; i++)
					{
						if (m_SharedMaterials[i] != null)
							m_SharedMaterials[i] = new Material(m_SharedMaterials[i]) { name = m_SharedMaterials[i].name + " (Instance)" };
					}
					m_InstancedMaterials = true;
				}
				return (Material[])m_SharedMaterials.Clone();
			}
			set
			{
				sharedMaterials = value;
				m_InstancedMaterials = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public bool updateWhenOffscreen { get; set; }

		public SkinQuality quality { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;
		private bool m_Instanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_Instanced = false;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (!m_Instanced && m_Mesh != null)
				{
					// The copy carries only vertices and triangles, whereas Unity duplicates the
					// whole mesh, normals, UVs and submeshes included.
					var copy = new Mesh { name = m_Mesh.name + " Instance" };
					copy.vertices = m_Mesh.vertices;
					copy.triangles = m_Mesh.triangles;
					m_Mesh = copy;
				}
				m_Instanced = true;
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_Instanced = true;
			}
		}
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}

	public sealed class Light : Behaviour
	{
		public LightShadows shadows { get; set; }

	}

	public sealed class Flare : Object
	{
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;

		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
		}
	}

	public class LODGroup : Component
	{
		private LOD[] m_LODs = new LOD[0];

		public void SetLODs(LOD[] lods)
		{
			m_LODs = lods != null ? (LOD[])lods.Clone() : new LOD[0];
		}

		public void ForceLOD(int index)
		{
			forcedLOD = index;
		}

		public int forcedLOD { get; private set; } = -1;
	}

	public sealed class RenderSettings : Object
	{
		public static Material skybox { get; set; }

		public static bool fog { get; set; }
	}

	public sealed class StaticBatchingUtility
	{
		/// <summary>
		/// Does nothing here, whereas Unity merges the meshes into static batches.
		/// </summary>
		public static void Combine(GameObject staticBatchRoot)
		{
		}

		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
		}
	}

	public class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
			var target = dest ?? RenderTexture.active;
			if (target != null && source != null)
				target.CopyScaledFrom(source);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
		{
			// The material and pass are ignored, so this is a plain scaled copy, unlike Unity,
			// which renders through the material's shader.
			Blit(source, dest);
		}
	}

	public sealed class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
		{
			// Only the colour is filled; the depth flag and value are ignored here.
			var target = RenderTexture.active;
			if (clearColor && target != null)
				target.Fill(backgroundColor);
		}
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
