/*
 * Per-item settings record; Default is a single shared fallback named UNKNOWN with ID -1.
 */
namespace Brineria.Game
{
	public class ItemConfigEntity : IHaveID
	{
		public static ItemConfigEntity Default = new ItemConfigEntity
		{
			name = "UNKNOWN",
			ID = -1
		};

		public string name;

		public int storage;

		public bool buy;

		public bool sell;

		public BRARIMEX.RangeInt32 saleCount;

		public bool villageGen;

		public bool worldGen;

		public int ID { get; set; }
	}
}
