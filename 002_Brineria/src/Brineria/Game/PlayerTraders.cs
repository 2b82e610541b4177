/*
 * Keeps the player's list of traders and answers per-city questions about them. A lookup by trader
 * entity also rebinds the player and reinitializes the trader. City queries filter the game's
 * trader data by location, then narrow the result to visitors: traders that do not live in the
 * city but are present now. Visitor counts are compared with unlocked trade ports to decide
 * whether another visit fits. Free ports are the unlocked ones not held by a visitor's current
 * port.
 */
using System;
using System.Collections.Generic;
using CityBuilder;
using CityBuilder.Buildings.Data;
using Brineria.Game.Events;
using Brineria.Game.UI;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using Component = Brineria.Game.Player.Component;

namespace Brineria.Game
{
	public class PlayerTraders : Player.Component
	{
		protected DynamicArray<PlayerTrader> traders;

		public PlayerTraders(Player player) : base(player)
		{
			traders = new DynamicArray<PlayerTrader>();
		}

		public DynamicArray<PlayerTrader> Traders
		{
			get { return traders; }
		}

		public DynamicArray<PlayerTrader> LazyTraders
		{
			get { return traders ?? (traders = new DynamicArray<PlayerTrader>()); }
		}

		public void SetTraders(DynamicArray<PlayerTrader> value)
		{
			traders = value;
		}

		public PlayerTrader GetTrader(TraderEntity entity)
		{
			for(int i = 0; i < traders.size; i++)
			{
				PlayerTrader tr = traders[i];
				if(tr.EntityID != entity.ID)
				{
					continue;
				}

				// Every successful lookup sets Player and runs Initialize, so the caller gets a
				// trader bound to this player.
				tr.Player = Player;
				tr.Initialize();
				return tr;
			}

			return null;
		}

		protected PlayerTrader AddTrader(TraderEntity entity)
		{
			// Reuses the player's prof for this trader if it exists, otherwise creates it, and
			// marks it qualified in both cases.
			PlayerProf prof = Player.Staff.GetProf(entity.profID) ?? Player.Staff.CreateProf(entity.profID);
			prof.IsQualified = true;
			PlayerTrader tr = new PlayerTrader {Entity = entity, Prof = prof, Player = Player};
			traders.Add(tr);
			tr.Initialize();
			return tr;
		}

		public int GetCityTraders(int cityId, DynamicArray<PlayerTrader> buffer)
		{
			// Returns -1 when the player's country lacks the city. Otherwise matching traders are
			// appended to buffer and 0 is returned.
			if (!Player.country.HasCity(cityId))
			{
				return -1;
			}

			DynamicArray<TraderEntity> arr = DynamicArray<TraderEntity>.Lazy.Get();
			GetCityTraderEntities(cityId, arr);
			for(int i = 0; i < arr.size; i++)
			{
				TraderEntity te = arr[i];
				PlayerTrader pt = GetTrader(te);
				if(pt != null)
				{
					buffer.Add(pt);
				}
			}

			DynamicArray<TraderEntity>.Lazy.Return(ref arr);

			return 0;
		}

		public void GetCityVisitTraders(int cityId, DynamicArray<PlayerTrader> buffer)
		{
			DynamicArray<PlayerTrader> arr = DynamicArray<PlayerTrader>.Lazy.Get();
			GetCityTraders(cityId, arr);
			for(int i = 0; i < arr.size; i++)
			{

				PlayerTrader pt = arr[i];
				PlayerTraderPresence pp = pt.GetTraderLocation(cityId);
				if(pp != null && !pp.LivesHere && pp.PresentHereNow)
				{
					buffer.Add(pt);
				}
			}
			DynamicArray<PlayerTrader>.Lazy.Return(ref arr);
		}

		public bool CanVisitLocation(PlayerTrader playerTrader, PlayerTraderPresence presence)
		{
			int cityID = presence.Entity.cityID;
			int ports = UnlockedPortsCount(cityID);
			int trades = VisitTradersCount(cityID);

			// Another visit fits only while ports outnumber visitors: 3 unlocked ports and 2
			// visitors gives true, while 2 and 2 gives false.
			bool presenceCanBeShown = ports > trades;
			return presenceCanBeShown;
		}

		public int VisitTradersCount(int cityID) {
			DynamicArray<PlayerTrader> arr = DynamicArray<PlayerTrader>.Lazy.Get();
			GetCityVisitTraders(cityID, arr);
			int count = arr.size;
			DynamicArray<PlayerTrader>.Lazy.Return(ref arr);

			return count;
		}

		public int UnlockedPortsCount(int cityId) {
			DynamicArray<IPlacingBuilding> arr = DynamicArray<IPlacingBuilding>.Lazy.Get ();
			BuildingManager.GetUnlockedPlacing (ConstructionInfoLayout.LayoutType.TradePort, arr, cityId, 0);
			int unlockedCount = arr.size; 
			DynamicArray<IPlacingBuilding>.Lazy.Return (ref arr);

			return unlockedCount;
		}

		public void GetAvailablePorts(DynamicArray<IPlacingBuilding> buffer) {
			DynamicArray<PlayerTrader> traders = DynamicArray<PlayerTrader>.Lazy.Get();
			int cityID = player.City.ID;

			GetCityVisitTraders(cityID, traders);

			DynamicArray<IPlacingBuilding> arrBuildings = DynamicArray<IPlacingBuilding>.Lazy.Get();
			// City 0 is passed for the unlocked placings, while visitors come from the player's
			// current city.
			BuildingManager.GetUnlockedPlacing (ConstructionInfoLayout.LayoutType.TradePort, arrBuildings, 0, 0);

			HashSet<IPlacingBuilding> bufferBuildings = HashSetPool<IPlacingBuilding>.Lazy.Get();
			for (int i = 0; i < arrBuildings.size; i++) {
				IPlacingBuilding placing = arrBuildings.array[i];
				bufferBuildings.Add (placing);
			}

			HashSet<IPlacingBuilding> bufferPorts = HashSetPool<IPlacingBuilding>.Lazy.Get();
			for (int i = 0; i < traders.size; i++) {
				PlayerTrader trader = traders.array[i];
				IPlacingBuilding placingBuilding = trader.CurrentPort.GetPlacingBuilding();

				if (placingBuilding != null) {
					bufferPorts.Add (placingBuilding);
				}
			}

			// The sets drop duplicate placings. Removing the ports held by visitors leaves the
			// free ones.
			bufferBuildings.ExceptWith (bufferPorts);
			buffer.AddRange (bufferBuildings);

			HashSetPool<IPlacingBuilding>.Lazy.Return (bufferPorts);
			HashSetPool<IPlacingBuilding>.Lazy.Return (bufferBuildings);
			DynamicArray<IPlacingBuilding>.Lazy.Return (ref arrBuildings);

			DynamicArray<PlayerTrader>.Lazy.Return(ref traders);
		}

		public void ValidateIslandTraders()
		{
			// Walks backwards so RemoveAt does not shift entries not yet visited. Traders whose
			// entity no longer resolves are dropped, and the rest are rebound and reinitialized.
			for(int i = Traders.size - 1; i >= 0; i--)
			{
				PlayerTrader tr = Traders[i];
				if(tr.Entity == null)
				{
					Traders.RemoveAt(i);
				}
				else
				{
					tr.Player = Player;
					tr.Initialize();
				}
			}

			foreach(TraderEntity te in GameData.Traders)
			{
				if(te == null)
				{
					continue;
				}
				
				// Adds a trader for every non-null game-data entity that has none yet, so after
				// validation each such entity has a trader.
				if(GetTrader(te) != null)
				{
					continue;
				}

				AddTrader(te);
			}
		}

		protected override void OnSwitchPlayer()
		{
			base.OnSwitchPlayer();
			for(int i = 0; i < traders.size; i++)
			{
				traders[i].Player = Player;
			}
		}

		public static void GetCityTraderEntities(int cityId, DynamicArray<TraderEntity> buffer)
		{
			foreach(TraderEntity t in GameData.Traders)
			{
				// Appends to buffer without clearing it.
				if(t.IsLocatedInCity(cityId))
				{
					buffer.Add(t);
				}
			}
		}
	}
}
