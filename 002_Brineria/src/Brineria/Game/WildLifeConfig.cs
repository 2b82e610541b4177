using BRARIMEX.Collections;

namespace Brineria.Game
{
	public class WildLifeConfig
	{
		public DynamicArray<WildLifeItemConfig> items;

		/// <summary>
		/// The drop with this ID, or null.
		/// </summary>
		public WildLifeItemConfig GetItem(int id)
		{
			if (items == null) return null;
			for (int i = 0; i < items.size; i++)
			{
				var item = items.array[i];
				if (item != null && item.ID == id) return item;
			}
			return null;
		}
	}
}
