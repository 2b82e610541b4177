using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	/// <summary>
	/// One trade a trader offers in the listed cities.
	/// </summary>
	public class TraderTradeEntity : IHaveID
	{
		public int orderIndex;
		public RangeInt32 cooldownTime;
		public DynamicArray<int> cities;
		public DynamicArray<BaseTradeItemEntity> items;

		public int ID { get; set; }
	}
}
