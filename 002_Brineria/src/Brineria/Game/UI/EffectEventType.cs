namespace Brineria.Game.UI
{
	/// <summary>
	/// Names of the effect events the effect configs map to effects; None plays nothing.
	/// </summary>
	public static class EffectEventType
	{
		public const string None = "None";
		public const string Harvest = "Harvest";
		public const string TerrainClick = "TerrainClick";
		public const string VegetationClick = "VegetationClick";
		public const string WaterClick = "WaterClick";
		public const string WaterCoastClick = "WaterCoastClick";
	}
}
