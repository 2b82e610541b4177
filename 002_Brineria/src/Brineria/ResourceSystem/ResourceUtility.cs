using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using Brineria;

#region Unified Resource System
namespace Brineria.ResourceSystem{
	public static class ResourceUtility{
		public const string DEFAULT_PACKS_CACHE  = "/cache/packs";
		public const string DEFAULT_ASSETS_CACHE = "/cache/assets";
		
		public static string StreamingAssetsPath{ get{
			if(_streamingAssetsPath!=null)
				return _streamingAssetsPath;
			_streamingAssetsPath = Application.streamingAssetsPath;
			return _streamingAssetsPath;
		}}
		
		public static string PersistentDataPath{ get{
			if(_persistentDataPath!=null)
				return _persistentDataPath;
			_persistentDataPath = Application.persistentDataPath;
			return _persistentDataPath;
		}}
		
		public static string TemporaryCachePath{ get{
			if(_temporaryCachePath!=null)
				return _temporaryCachePath;
			_temporaryCachePath = Application.temporaryCachePath;
			return _temporaryCachePath;
		}}
		
		public static string DefaultCachePath{ get{
			if(_defaultCachePath!=null)
				return _defaultCachePath;
			_defaultCachePath = PersistentDataPath + "/cache";
			return _defaultCachePath;
		}}
		public static string DefaultAssetsCachePath{ get{
			if(_defaultAssetsCachePath!=null)
				return _defaultAssetsCachePath;
			_defaultAssetsCachePath = PersistentDataPath + DEFAULT_ASSETS_CACHE;
			return _defaultAssetsCachePath;
		}}
		public static string DefaultPacksCachePath{ get{
			if(_defaultPacksCachePath!=null)
				return _defaultPacksCachePath;
			_defaultPacksCachePath = PersistentDataPath + DEFAULT_PACKS_CACHE;
			return _defaultPacksCachePath;
		}}
		
		public static bool IsWebPlatform{ get{
			return false;
		}}
		
		public static void Initialize(){
			_streamingAssetsPath = Application.streamingAssetsPath;
			_persistentDataPath = Application.persistentDataPath;
			_temporaryCachePath = Application.temporaryCachePath;
		}
		
		public static bool IsUnityType(Type type){
			return type!=null && typeof(UnityEngine.Object).IsAssignableFrom(type);
		}
		
		public static string GetPath(AssetUrl url){
			switch(url.scheme){
				case "res": return url.AsText(false, false, true, true, false, true);
				case "file":
				case "http":
				case "https": return url.AsText(true, true, true, true, true, true);
			}
			return null;
		}
		public static ResourceExistence Exists(AssetUrl url, Type systemType=null){
			switch(url.scheme){
				case "res": return ResourceExists(url.AsUri(), systemType);
				case "file": return FileExists(url);
				case "http":
				case "https": return AssetCacheSystem.Requests.GetExistence(url);
			}
			return AssetCacheSystem.Requests.GetExistence(url);
		}
		
		public static ResourceExistence ResourceExists(AssetUri uri, Type systemType){
			AssetUrl url = new AssetUrl("res", null, uri, null, null, null);
			return AssetCacheSystem.Requests.GetExistence(url);
		}
		public static ResourceExistence FileExists(AssetUrl url){
			switch(Application.platform){
#if UNITY_WEBGL
#else
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.LinuxPlayer:
				case RuntimePlatform.OSXEditor:	
					string path = url.AsText(false, true, true, true, true, true);
					if(File.Exists(path)) return ResourceExistence.Yes;
					else return ResourceExistence.No;
#endif				
				case RuntimePlatform.Android:
				case RuntimePlatform.IPhonePlayer:
					return ResourceExistence.Uncertain;
			}
			
			return ResourceExistence.Uncertain;
		}
		
		public static void ModifyTypeByExtension(NameKey32 extension, Type type){
			if(type==null) extensions.Remove(extension);
			else extensions[extension] = type;
		}
		
		public static Type GetTypeByExtension(NameKey32 extension){
			Type type;
			extensions.TryGetValue(extension, out type);
			return type;
		}
		
		public static void FixPath(ref string path, bool lower=false){
			FixPath(path, out path, lower);
		}
		public static void FixPath(string path, out string output, bool lower=false){
			output = path;
			if(string.IsNullOrEmpty(path))
				return;
				
			int index = path.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
			if(index>=0){
				output = path.Replace(@"\", @"/");
			}
			if(lower){
				TextArrayWriter writer = TextArrayWriter.Create();
				writer.Write(output);
				char[] array = writer.data.array;
				for(int i=writer.data.size-1; i>=0; --i){
					array[i] = array[i]<128 ? PathASCII[array[i]] : char.ToLowerInvariant(array[i]);
				}
				output = writer.AsText(true);
			}
		}
		
		public static bool RemoveResourcesPrefix(ref string path){
			return RemoveResourcesPrefix(path, out path);
		}
		public static bool RemoveResourcesPrefix(string path, out string output){
			output = path;
			if(path==null){
				return false;
			}
			int index = path.LastIndexOf("resources/", StringComparison.OrdinalIgnoreCase);
			if(index<0){
				return false;
			}
			output = path.Substring(index+"resources/".Length);
			return true;
		}
		
		public static readonly char[] PathASCII = new char[128];
		
		static ResourceUtility(){
			extensions = new Dictionary<NameKey32, Type>(NameKey32.EqualityByKey.Default){
				{"txt",		typeof(string)},
				{"xml",		typeof(string)},
				{"json",	typeof(string)},
				{"bytes",	typeof(byte[])},
				{"bundle",	typeof(AssetBundle)},
				{"asset",	typeof(AssetBundle)},
				{"png", 	typeof(Texture2D)},
				{"jpg", 	typeof(Texture2D)}
			};
			Array.Copy(ASCII.Lower, 0, PathASCII, 0, 128);
			PathASCII['\\'] = '/';
		}
		private static readonly Dictionary<NameKey32, Type> extensions;
		
		public static int maxPrefabsBeforeGC = 10;
		
		public static void Unload(ref object instance){
			if(instance==null){
				return;
			}
			if(instance is AssetBundle){
				(instance as AssetBundle).Unload(true);
			}else if(instance is GameObject){
				NotifyPrefabGC();
			}else if(instance is UnityEngine.Object){
				Resources.UnloadAsset(instance as UnityEngine.Object);
			}else if(instance is IDisposable){
				(instance as IDisposable).Dispose();
			}
			instance = null;
		}
		
		public static void Unload(ref UnityEngine.Object instance){
			if(instance){
				if(instance is GameObject){
					NotifyPrefabGC();
				}else{
					Resources.UnloadAsset(instance);
				}
			}
			instance = null;
		}
		
		public static void Unload(ref AssetBundle instance){
			if(instance){
				instance.Unload(true);
			}
			instance = null;
		}
		
		public static IResourcePriority GetTopPriority(DynamicArray<object> objects){
			if(objects==null)
				return null;
			int i = 0;
			IResourcePriority priority = null;
			int count = objects.size;
			for(; i<count; ++i){
				object instance = objects.array[i];
				priority = instance as IResourcePriority;
				if(priority!=null)
					break;
			}
			for(; i<count; ++i){
				object instance = objects.array[i];
				if(instance==null)
					continue;
				IResourcePriority data = instance as IResourcePriority;
				if(data==null)
					continue;
				if(data.ComparePriority(priority)>0){
					priority = data;
				}
			}
			return priority;
		}
		
		
		#region Resource+Referable
		public static int GetReferenceID(object instance){
			if(instance==null) return 0;
			Resource resource = instance as Resource;
			if(resource!=null)
				return resource.referenceID;
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(instance);
		}
		public static IResourceHandle GetHandle(object resource){
			if(resource==null) return null;
			IResourceHandle handle = resource as IResourceHandle;
			if(handle!=null)
				return handle;
			IProxyResource proxy = resource as IProxyResource;
			if(proxy!=null)
				return proxy.GetHandle();
			return null;
		}
		public static object Resolve(object resource, bool symlinks=true){
			return symlinks ? ResolveSymLink(resource) : resource;
		}
		public static object ResolveSymLink(object resource){
			object result = resource;
			ISymLink symlink = result as ISymLink;
			while(symlink!=null){
				result = symlink.AsObject();
				symlink = result as ISymLink;
			}
			return result;
		}
		
		public static UnityEngine.Object LoadAssetOrSymLink(this AssetBundle bundle, string name, Type type){
			UnityEngine.Object result = bundle.LoadAsset(name, type);
			if(result==null){
				result = LoadSymLink(bundle, name);
			}
			return result;
		}
		public static UnityEngine.Object LoadSymLink(this AssetBundle bundle, string name){
			return bundle.LoadAsset(name, typeof(ISymLink));
		}
		
		public static void Prepare(IResourceHandle handle){
			object result = handle.AsObject();
			if(result==null)
				return;
			if(result is Material){
				ShaderCache.Default.FixMaterial(handle.AsObject() as Material);
			}
		}
		#endregion
		
		#region Unity
		public static AssetBundle LoadFromFile(string path){
			if(!File.Exists(path))
				return null;
			return AssetBundle.LoadFromFile(path);
		}
		
		public static AssetBundle LoadFromMemory(byte[] binary){
			return AssetBundle.LoadFromMemory(binary);
		}
		
		public static Uri CreateWebUri(AssetUrl value){
			using(MemoryWriter writer = MemoryWriter.Get()){
				value.WriteTo(writer, true, true, true, true, true, true);
				WebUtility.Escape(ref writer.data, ref writer.size);
				return new Uri(writer.ToString(), UriKind.Absolute);
			}
		}
		#endregion
		
		#region Unity3d Garbage Collector
		private static int _prefabCountGC;
		private static AsyncOperation _asyncGC;
		
		private static void NotifyPrefabGC(){
		}
		
		#endregion
		
		#region Unity3d Serialization
		
		public static IFuture<byte[]> ReadAllBytes(string path, int timeout=-1){
			if(IsPathWWW(path)){
				return 
					WWWProcess.Default.AsPromise(new WWW(path), timeout)
					.Transform((x)=>x.bytes);
			}else{
				byte[] bytes;
				if(FileUtility.GetBytes(path, out bytes)){
					return Promise.Resolve(bytes);
				}else{
					return Promise.Reject<byte[]>("File does not exist: "+path);
				}
			}
		}
		public static IFuture<string> ReadAllText(string path, int timeout=-1){
			if(IsPathWWW(path)){
				return 
					WWWProcess.Default.AsPromise(new WWW(path), timeout)
					.Transform((x)=>x.text);
			}else{
				string text;
				if(FileUtility.GetText(path, out text)){
					return Promise.Resolve(text);
				}else{
					return Promise.Reject<string>("File does not exist: "+path);
				}
			}
		}
		public static IFuture<WWW> AsPromise(this WWW www, int timeout=-1){
			return WWWProcess.Default.AsPromise(www, timeout);
		}
		private static bool IsPathWWW(string path){
			return path.IndexOf("://", 0, Math.Min(13, path.Length)) > 0;
		}
		private static AssetUrl InitBaseUrl(string path){
			AssetUrl temp = AssetUrl.Parse(path);
			if(temp.scheme==null)
				temp.scheme = "file";
			return temp;
		}
		#endregion
		
		private static string _streamingAssetsPath = null;
		private static string _persistentDataPath = null;
		private static string _temporaryCachePath = null;
		private static string _defaultCachePath = null;
		private static string _defaultAssetsCachePath = null;
		private static string _defaultPacksCachePath = null;
	}
}
#endregion
