/*
 * String key for automation cheat configs; its value spells the constant's own name.
 */
namespace Project.Game.BehaveAutomation.Configs
{
	public static class AutomationCheatStrategy
	{
		public const string PROFESSIONAL_LEVEL_CONDITION = "PROFESSIONAL_LEVEL_CONDITION";
	}
}
