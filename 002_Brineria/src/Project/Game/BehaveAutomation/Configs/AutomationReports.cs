/*
 * Report names for automation configs. Each constant's value spells its own name exactly, so a
 * config string can be compared with these constants directly.
 */
namespace Project.Game.BehaveAutomation.Configs
{
	public static class AutomationReports
	{
		public const string FPS = "FPS";
		public const string BUILDING_RESOURCES = "BUILDING_RESOURCES";
		public const string ASSET_MEMORY = "ASSET_MEMORY";
		public const string PLANT_AND_COLLECT = "PLANT_AND_COLLECT";
		public const string SCREENSHOT = "SCREENSHOT";
		public const string JUNGLE_TREES_ON_LOCKED_TERRITORY = "JUNGLE_TREES_ON_LOCKED_TERRITORY";
		public const string MAUI_CHALLENGE = "MAUI_CHALLENGE";
	}
}
