using BRARIMEX.Collections;

namespace Brineria.Game
{
	/// <summary>
	/// The items one wildlife drop may give, each with its chance.
	/// </summary>
	public class WildLifeItemConfig
	{
		public int ID;
		public DynamicArray<GameEntityChance> items;
	}
}
