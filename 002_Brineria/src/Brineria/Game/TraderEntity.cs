using BRARIMEX.Collections;

namespace Brineria.Game
{
	/// <summary>
	/// A travelling trader: the prof who plays it, the ship that carries it, the cities it visits
	/// and the trades it offers there.
	/// </summary>
	public class TraderEntity : IHaveID
	{
		public int profID;
		public int shipCreatureID;
		public DynamicArray<TraderLocationEntity> locations;
		public DynamicArray<TraderTradeEntity> trades;

		public int ID { get; set; }

		public ItemEntity ProfEntity
		{
			get { return GameData.Items.GetByID(profID); }
		}
	}
}
