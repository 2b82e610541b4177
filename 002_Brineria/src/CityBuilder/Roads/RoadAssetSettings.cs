using System;

namespace CityBuilder.Roads
{
	/// <summary>
	/// The model of a road piece and the road index it stands for.
	/// </summary>
	[Serializable]
	public class RoadAssetSettings
	{
		public string assetName;
		public RoadType roadType;
		public int roadUpgradeLevel;
	}
}
