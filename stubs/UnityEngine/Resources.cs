// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_Extensions = { ".txt", ".xml", ".json", ".bytes" };
		static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

		static string s_Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		// The loaded assets belong to the folder they were read from.
		public static string Folder
		{
			get { return s_Folder; }
			set
			{
				if (value != s_Folder) s_Cache.Clear();
				s_Folder = value;
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			var key = (path, systemTypeInstance);
			if (s_Cache.TryGetValue(key, out Object cached) && cached != null) return cached;
			Object result = Create(path, systemTypeInstance);
			if (result != null) s_Cache[key] = result;
			return result;
		}

		static Object Create(string path, Type type)
		{
			string asset = Path.Combine(Folder, path) + ".asset";
			if (File.Exists(asset))
			{
				ScriptableObject settings = SettingsAsset.Read(asset, type);
				if (settings != null)
				{
					settings.name = Path.GetFileName(path);
					return settings;
				}
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null) return TextAsset.FromFile(file);
			}
			if (type == typeof(GameObject))
			{
				// Any path gives a new empty GameObject, even one with no prefab behind it,
				// whereas Unity returns null for a missing prefab.
				GameObject prefab = new GameObject(Path.GetFileName(path));
				prefab.MakeAsset();
				return prefab;
			}
			return null;
		}

		static string FindFile(string path)
		{
			string basePath = Path.Combine(Folder, path);
			foreach (string extension in s_Extensions)
			{
				if (File.Exists(basePath + extension)) return basePath + extension;
			}
			return File.Exists(basePath) ? basePath : null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Array.ConvertAll(LoadAll(path, typeof(T)), asset => (T)asset);
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var result = new List<Object>();
			string folder = Path.Combine(Folder, path);
			bool settings = typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance);
			if (!settings && !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(folder)) return result.ToArray();
			var files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
			files.Sort(StringComparer.Ordinal);
			foreach (string file in files)
			{
				string extension = Path.GetExtension(file).ToLowerInvariant();
				if (settings ? extension != ".asset" : Array.IndexOf(s_Extensions, extension) < 0) continue;
				string relative = Path.GetRelativePath(Folder, file).Replace('\\', '/');
				Object asset = Load(relative.Substring(0, relative.Length - extension.Length), systemTypeInstance);
				if (asset != null) result.Add(asset);
			}
			return result.ToArray();
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The load finishes inside this call, so the request is already done when returned.
			return new ResourceRequest(Load(path, type));
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<(string, Type), Object> pair in new List<KeyValuePair<(string, Type), Object>>(s_Cache))
			{
				// Only drops the asset from the cache; it stays usable, whereas Unity frees it
				// from memory.
				if (ReferenceEquals(pair.Value, assetToUnload)) s_Cache.Remove(pair.Key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing here, whereas Unity unloads assets no longer referenced.
			return new AsyncOperation(true);
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var result = new List<Object>();
			foreach (Object asset in s_Cache.Values)
			{
				if (asset != null && type.IsInstanceOfType(asset)) result.Add(asset);
			}
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (type.IsInstanceOfType(go)) result.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c)) result.Add(c);
				}
			}
			return result.ToArray();
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		readonly Object m_Asset;

		internal ResourceRequest(Object asset) : base(true)
		{
			m_Asset = asset;
		}

		public Object asset { get { return m_Asset; } }
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		internal static TextAsset FromFile(string file)
		{
			var asset = new TextAsset();
			asset.m_Bytes = File.ReadAllBytes(file);
			string name = Path.GetFileName(file);
			asset.name = name.Substring(0, name.Length - Path.GetExtension(name).Length);
			return asset;
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public string text
		{
			get
			{
				using (var reader = new StreamReader(new MemoryStream(m_Bytes), System.Text.Encoding.UTF8, true))
				{
					return reader.ReadToEnd();
				}
			}
		}

		public override string ToString() { return text; }
	}
}
