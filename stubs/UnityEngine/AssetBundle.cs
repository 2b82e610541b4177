// Stand-in for the Unity engine (UnityEngine).
using System;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		AssetBundle()
		{
		}

		/// <summary>
		/// Each synchronous load returns null here, so callers see every load as failed, whereas
		/// Unity returns the loaded bundle.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) { return null; }
		public static AssetBundle LoadFromMemory(byte[] binary) { return null; }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(); }
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(); }

		public bool Contains(string name) { return false; }
		public Object LoadAsset(string name, Type type) { return null; }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(); }

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Destroyed = true;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest() : base(true)
		{
		}

		public AssetBundle assetBundle { get { return null; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest() : base(true)
		{
		}

		public Object asset { get { return null; } }
	}
}
