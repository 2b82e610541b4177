using System.Collections.Generic;
using CityBuilder.Grid;
using UnityEngine;

namespace Brineria.Game
{
	/// <summary>
	/// Finds the map config of a save version among the resources: "Settings/MapConfig" is the
	/// current one, "Settings/MapConfig_{version}" the one of an older version.
	/// </summary>
	public static class MapConfigStorage
	{
		public const string DefaultPath = "Settings/MapConfig";

		static MapConfig defaultConfig;
		static readonly Dictionary<int, MapConfig> byVersion = new Dictionary<int, MapConfig>();

		public static MapConfig Default()
		{
			if (defaultConfig == null)
				defaultConfig = Resources.Load<MapConfig>(DefaultPath) ?? ScriptableObject.CreateInstance<MapConfig>();
			return defaultConfig;
		}

		/// <summary>
		/// The config of this version (the current one when the version is the current); null
		/// when there is none.
		/// </summary>
		public static MapConfig ByVesion(int version)
		{
			MapConfig config;
			if (byVersion.TryGetValue(version, out config) && config != null)
				return config;
			var current = Default();
			config = current.vesion == version ? current : Resources.Load<MapConfig>(DefaultPath + "_" + version);
			if (config != null)
				byVersion[version] = config;
			return config;
		}
	}
}
