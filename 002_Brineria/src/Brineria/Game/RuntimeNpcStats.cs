/*
 * Runtime NPC stats holding one value: player occupation difficulty.
 */
namespace Brineria.Game
{
	public class RuntimeNpcStats
	{
		public int PlayerOccupationDifficulty;
	}
}
