/*
 * Gives each config type T one shared instance, located through the ConfigPath attributes on T.
 * The static constructor collects those paths once per T. Lazy loads on first use through
 * SafeLoad, which tries loading, then creating, then an empty instance. Unity's object truth test
 * is used, so a destroyed instance is loaded again.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Brineria.IO
{
	public class ConfigFile<T> : UnityConfigFile
		where T : ConfigFile<T>
	{
		protected static T instance;
		protected static bool loadFailed;
		protected static IList<string> defaultPaths;



		public ConfigFile()
		{
		}

		static ConfigFile()
		{
			var paths = typeof(T).GetCustomAttributes(typeof(ConfigPathAttribute), true);
			var count = BRARIMEX.BRARIMEXLinq.TryGetCount(paths);
			defaultPaths = new List<string>(Mathf.Max(1, count));
			for (int i = 0; i < count; ++i) {
				defaultPaths.Add((paths[i] as ConfigPathAttribute).Path);
			}
		}

		public static IList<string> Paths { get {
			return defaultPaths;
		}}

		public static T Lazy { get {
			if (instance) { return instance; }
			// After a failed load, later reads return null without retrying.
			if (loadFailed) { return null; }

			instance = SafeLoad();
			if (instance) { return instance; }
			Debug.LogError("Fail to load configuration file of type: " + typeof(T));
			loadFailed = true;
			return null;
		} set {
			instance = value;
		}}

		public static T SafeLoad()
		{
			var asset = (LoadAny<T>(defaultPaths));
			if (asset == null) {
				asset = CreateAny<T>(defaultPaths, false);
			}

			return (asset) ? asset : ScriptableObject.CreateInstance<T>();
		}

		public static T LoadJSON()
		{
			var result = ScriptableObject.CreateInstance<T>();
			for (int i = 0; i < defaultPaths.Count; ++i) {
				// Only Resources/ paths are read; the first existing TextAsset fills the new
				// instance and stops the search, otherwise defaults are returned.
				if (GetPathType(defaultPaths[i]) != PathType.Resource) {
					continue;
				}
				var text = Resources.Load<TextAsset>(defaultPaths[i].Substring(RESOURCE_PATH.Length));
				if (text != null) {
					Newtonsoft.Json.JsonConvert.PopulateObject(text.text, result);
					break;
				}
			}
			return result;
		}
	}
}
