/*
 * Lists the ways a player can obtain an item and what each would cost. Process first scans the
 * player's own buildings, keeping those accepted by both cityFilter and buildingFilter, and yields
 * each drop of the item whose event CanExecuteEvent allows. It then scans the buildings list,
 * filtered by buildingFilter only. Each entry is priced by the calculator, which also charges for
 * building when no player building is given. FindMany sorts by price, and Find returns the
 * cheapest entry or null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BRARIMEX;

namespace Brineria.Game
{
	[Serializable]
	public class ItemFinder
	{
		#region поля

		protected EventPriceCalculator calculator;

		public IEnumerable<BuildingEntity> buildings;
		public Player player;

		// полезные фильтры(2) 
		public Func<PlayerBuilding, BuildingEntity, bool> cityFilter;
		/// <summary>
		/// Both filters are called without null checks, so they must be set before Find or
		/// FindMany.
		/// </summary>
		public Func<BuildingEntity, bool> buildingFilter;

		#endregion

		public ItemFinderEntry Find(int itemID)
		{
			List<ItemFinderEntry> res = this.FindMany(itemID, sort: true);

			if (res.Count < 1)
			{
				return null;
			}

			return res[0];
		}

		public List<ItemFinderEntry> FindMany(int itemID, bool sort = true)
		{
			// Process is a lazy iterator. Copying it into the list is what runs the scan and the
			// price calculations.
			List<ItemFinderEntry> entries = new List<ItemFinderEntry>(this.Process(itemID));
			if (entries.Count > 1 && sort)
			{
				// Sorting is ascending by price, so index 0 is the cheapest way. List.Sort is not
				// stable, so entries with equal prices may come in any order.
				entries.Sort((x, y) => x.eventPrice.CompareTo(y.eventPrice));
			}

			return entries;
		}

		protected IEnumerable<ItemFinderEntry> Process(int itemID)
		{
			PlayerCityEntity playerCity = this.player.City.Entity;

			// сначала перебираем все сделанные постройки
			foreach (PlayerBuilding playerBuilding in playerCity.GetBuildings())
			{
				BuildingEntity building = playerBuilding.Building;
				// фильтруем по фильтру города + фильтру постройки
				if (!this.cityFilter(playerBuilding, building) || !this.buildingFilter(building))
				{
					continue;
				}

				// перебираем награды постройки
				foreach (DropEntity drop in building.Drop)
				{
					if (drop.ItemID != itemID)
					{
						continue;
					}
					// Drops whose event the building cannot fire in its current state are skipped.
					if (!CanExecuteEvent(playerBuilding, drop.Event))
					{
						continue;
					}
					ItemFinderEntry entry = new ItemFinderEntry()
					{
						building = building,
						playerBuilding = playerBuilding,
						action = drop,
						entryType = ItemFinderEntry.Type.PlayerBuilding,
						eventPrice = this.calculator.CalculatePrice(drop.Event, building, playerBuilding)
					};
					yield return entry;
				}
			}

			// теперь перебираем то что выпадает за постройки, то есть моретека.
			foreach (BuildingEntity building in this.buildings)
			{
				// фильтруем...
				if (this.buildingFilter(building) == false)
				{
					continue;
				}

				foreach (DropEntity drop in building.Drop)
				{
					if (drop.ItemID != itemID)
					{
						continue;
					}
					// List entries skip CanExecuteEvent and are priced without a player building,
					// so their price includes constructing the building first.
					ItemFinderEntry entry = new ItemFinderEntry()
					{
						building = building,
						action = drop,
						entryType = ItemFinderEntry.Type.List,
						eventPrice = this.calculator.CalculatePrice(drop.Event, building)
					};
					yield return entry;
				}
			}
		}

		public string GetPrintText(List<ItemFinderEntry> entries)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("{0,-6}  {1,-30}  {2,-4}  {3,-7}  {4,8}\n", "City", "Name", "ID", "Event", "Price");
			foreach (ItemFinderEntry entry in entries)
			{
				// Entries from the list have no player building and leave the City column empty.
				string playerBuildingIDStr = entry.playerBuilding != null ? entry.playerBuilding.ID.ToString("D") : string.Empty;
				builder.AppendFormat("{0,-6}  {1,-30}  {2,-4}  {3,-7}  {4,8} $\n", playerBuildingIDStr, entry.building.Name, entry.building.ID, entry.action.Event, entry.eventPrice);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Build, None and BlessFriend never count for an existing building, and Collect always
		/// does. Finish counts only while the building is neither open nor has a base. Upgrade
		/// counts until the floors reach the maximum.
		/// </summary>
		protected static bool CanExecuteEvent(PlayerBuilding playerBuilding, DropEvent eventType)
		{
			switch (eventType)
			{
				case DropEvent.None:
					return false;
				case DropEvent.Build:
					return false;
				case DropEvent.Collect:
					return true;
				case DropEvent.Finish:
					if (playerBuilding.IsOpen)
					{
						return false;
					}
					if (playerBuilding.HasBase)
					{
						return false;
					}
					return true;
				case DropEvent.Upgrade:
					if (playerBuilding.HasMaxFloors())
					{
						return false;
					}
					return true;
				case DropEvent.BlessFriend:
					return false;
				default:
					throw new ArgumentOutOfRangeException("eventType");
			}
		}
	}
}
