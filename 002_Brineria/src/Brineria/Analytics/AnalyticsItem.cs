/*
 * A plain pair of an item name and a quantity, with no validation.
 */
namespace Brineria.Analytics
{
	public struct AnalyticsItem
	{
		public string name;
		public int    quantity;


		public AnalyticsItem(string name, int quantity)
		{
			this.name     = name;
			this.quantity = quantity;
		}
	}
}
