/*
 * Finds a trader's data by linear scans: locations by their own ID or by city, trades by ID. Each
 * scan accepts a null list and skips null entries, returning the first match or null. Both city
 * checks build on LocationInCity.
 */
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

		public TraderLocationEntity GetLocationByID(int id)
		{
			if (locations == null) return null;
			for (int i = 0; i < locations.size; i++)
			{
				var location = locations[i];
				if (location != null && location.ID == id) return location;
			}
			return null;
		}

		public TraderTradeEntity GetTradeByID(int id)
		{
			if (trades == null) return null;
			for (int i = 0; i < trades.size; i++)
			{
				var trade = trades[i];
				if (trade != null && trade.ID == id) return trade;
			}
			return null;
		}

		/// <summary>
		/// When a city is listed twice, the first entry found decides.
		/// </summary>
		public TraderLocationEntity LocationInCity(int cityID)
		{
			if (locations == null) return null;
			for (int i = 0; i < locations.size; i++)
			{
				var location = locations[i];
				if (location != null && location.cityID == cityID) return location;
			}
			return null;
		}

		public bool IsLocatedInCity(int cityID)
		{
			return LocationInCity(cityID) != null;
		}

		/// <summary>
		/// True only for the trader's home city, where the visit time is empty; a city it merely
		/// visits gives false.
		/// </summary>
		public bool CanLivesInCity(int cityID)
		{
			var location = LocationInCity(cityID);
			return location != null && location.LivesHere;
		}
	}
}
