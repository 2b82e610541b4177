/*
 * A citizen's data, holding runtime NPC stats created along with it.
 */
namespace Brineria.Game
{
	public class PlayerCitizen
	{
		public RuntimeNpcStats RuntimeNpcStats = new RuntimeNpcStats();
	}
}
