/*
 * Automation strategy names; as with the report names, each value spells its constant's name.
 */
namespace Project.Game.BehaveAutomation.Configs
{
	public static class AutomationStrategy
	{
		public const string SIMPLE = "SIMPLE";
		public const string DO_JOBS = "DO_JOBS";
		public const string BUILDING_TEST = "BUILDING_TEST";
		public const string TRAVELING_TEST = "TRAVELING_TEST";
	}
}
