// Stand-in for the Unity engine (UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, int> s_PropertyIDs = new Dictionary<string, int>();

		private Shader(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Any non-null name yields a shader here, created once and then cached, whereas Unity
		/// returns null when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			if (name == null)
				return null;
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
				s_Shaders[name] = shader = new Shader(name);
			return shader;
		}

		/// <summary>
		/// IDs count up from 1 in order of first use, so their values depend on call order, unlike
		/// Unity's.
		/// </summary>
		public static int PropertyToID(string name)
		{
			int id;
			if (!s_PropertyIDs.TryGetValue(name, out id))
				s_PropertyIDs.Add(name, id = s_PropertyIDs.Count + 1);
			return id;
		}
	}

	public class Material : Object
	{
		private static readonly int s_Color = Shader.PropertyToID("_Color");
		private static readonly int s_MainTex = Shader.PropertyToID("_MainTex");

		private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		private readonly Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
		private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
		private readonly Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
		private readonly Dictionary<int, Vector2> m_Offsets = new Dictionary<int, Vector2>();
		private readonly Dictionary<int, Vector2> m_Scales = new Dictionary<int, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source) : this(source.shader)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor(s_Color); }
			set { SetColor(s_Color, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(s_MainTex); }
			set { SetTexture(s_MainTex, value); }
		}

		public Vector2 mainTextureScale
		{
			get
			{
				Vector2 scale;
				return m_Scales.TryGetValue(s_MainTex, out scale) ? scale : Vector2.one;
			}
			set { m_Scales[s_MainTex] = value; }
		}

		public bool HasProperty(string name)
		{
			return HasProperty(Shader.PropertyToID(name));
		}

		/// <summary>
		/// Reports only properties given a value on this material (texture offsets and scales
		/// excluded), whereas Unity asks whether the shader declares the property.
		/// </summary>
		public bool HasProperty(int nameID)
		{
			return m_Floats.ContainsKey(nameID) || m_Vectors.ContainsKey(nameID) || m_Colors.ContainsKey(nameID) || m_Textures.ContainsKey(nameID);
		}

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }

		public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }

		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }

		public float GetFloat(int nameID)
		{
			float value;
			return m_Floats.TryGetValue(nameID, out value) ? value : 0f;
		}

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }

		public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }

		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

		public Color GetColor(int nameID)
		{
			Color value;
			return m_Colors.TryGetValue(nameID, out value) ? value : Color.white;
		}

		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }

		public void SetVector(int nameID, Vector4 value) { m_Vectors[nameID] = value; }

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }

		public void SetTexture(int nameID, Texture value) { m_Textures[nameID] = value; }

		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

		public Texture GetTexture(int nameID)
		{
			Texture value;
			return m_Textures.TryGetValue(nameID, out value) ? value : null;
		}

		public void SetTextureOffset(string name, Vector2 value) { m_Offsets[Shader.PropertyToID(name)] = value; }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (var p in mat.m_Floats) m_Floats[p.Key] = p.Value;
			foreach (var p in mat.m_Vectors) m_Vectors[p.Key] = p.Value;
			foreach (var p in mat.m_Colors) m_Colors[p.Key] = p.Value;
			foreach (var p in mat.m_Textures) m_Textures[p.Key] = p.Value;
			foreach (var p in mat.m_Offsets) m_Offsets[p.Key] = p.Value;
			foreach (var p in mat.m_Scales) m_Scales[p.Key] = p.Value;
		}
	}
}
