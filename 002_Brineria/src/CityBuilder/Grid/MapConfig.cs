using System;
using System.Collections.Generic;
using UnityEngine;

namespace CityBuilder.Grid
{
	/// <summary>
	/// The maps (territories, build zones and cells per scene) of one save version, and the colour
	/// each kind of build zone is shown in.
	/// </summary>
	public class MapConfig : ScriptableObject
	{
		[Serializable]
		public class ZoneHighlight
		{
			public AreaPurpose purpose;
			public Color highlightColor = Color.white;
		}

		public int vesion;
		public List<MapEntity> maps = new List<MapEntity>();
		public List<ZoneHighlight> highlightColors = new List<ZoneHighlight>();

		/// <summary>
		/// The map of the scene with this name, or null.
		/// </summary>
		public MapEntity GetMapEntity(string name)
		{
			if (maps == null) return null;
			for (int i = 0; i < maps.Count; i++)
			{
				if (maps[i] != null && maps[i].name == name)
					return maps[i];
			}
			return null;
		}
	}
}
