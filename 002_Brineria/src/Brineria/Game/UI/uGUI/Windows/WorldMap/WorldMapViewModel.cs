/*
 * Builds per-island data for the world map and decides what a click on an island leads to. Update
 * refills mapParts, keyed by each city's view id, with availability, lock level and trader
 * details. ProcessClickReaction turns a part into a Lock, Buy or Visit dialog and buys free cities
 * at once, while BuyIsland buys through an exchange and then travels there. The extension class
 * resolves professional icons from outfits and picks random localized text keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using Brineria;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.Windows;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BRARIMEX.Collections;
using Brineria.Game.Commands;

namespace Brineria.Game.UI.uGUI.Windows.WorldMap
{
	public class MapPartData
	{
		public CityMapEntity city;
		public string viewId;
		public bool isAvailable;
		public int lockLevel = 0;
		public bool IsBought
		{
			// Bought means the player's country holds the city and that city is unlocked; a held
			// but locked city counts as not bought.
			get { 
				var hasCity = GameService.ActivePlayer.country.HasCity(city.ID);
				bool isCityUnlocked = false;
				if (hasCity) {
					var playerCityData = GameService.ActivePlayer.country.GetCity (city.ID);
					isCityUnlocked  = playerCityData.Entity.Unlocked;
				}
				return hasCity && isCityUnlocked;
			}
		}

		public int traderFriendshipLevel;
		public IList<GameEntityCount> availableResourcesToTrade;
		public bool isOwnIsland;
		public AssetUri traderIcon;
	}

	public static class ProfItemEntityExt
	{
		/// <summary>
		/// Prefers the outfit last recorded in the player's staff data for this professional, then
		/// the outfit of its NPC entity; returns Empty if the entity is null or neither outfit has
		/// an icon.
		/// </summary>
		public static AssetUri GetProfCircleIcon( this ItemEntity profEntity )
		{
			if (profEntity == null) {
				return AssetUri.Empty;
			}

			AssetUri uri;
			if( !GetCircleIconByCurrentOutfit( profEntity, out uri ) )
			{
				var npc = Brineria.Game.AI.Outfit.Runtime.NpcEntityTools.Mono.Get( profEntity );
				if( !GetCircleIconByOutfit( npc.outfitEntityID, out uri ) )
					uri = AssetUri.Empty;
			}
			return uri;
		}

		static bool GetCircleIconByCurrentOutfit( ItemEntity profEntity, out AssetUri uri )
		{
			uri = AssetUri.Empty;
			var player = GameService.ActivePlayer;
			if( player == null )
				return false;
			
			var profData = player.Staff.GetProf( profEntity );
			if( profData == null )
				return false;
			var outfitId = profData.LastOutfitEntity;
			return GetCircleIconByOutfit( outfitId, out uri );
		}

		static bool GetCircleIconByOutfit( int outfitId, out AssetUri uri )
		{
			uri = AssetUri.Empty;
			var outfit = GameData.OutfitEntities.GetByID( outfitId );
			if( outfit != null )
			{
				if( !outfit.uiIcon.IsEmpty )
					uri = outfit.uiIcon;
			}

			return !uri.IsEmpty;
		}

		public static string GetVillagersTradeDescription( this ItemEntity entity )
		{
			return GetRandomProfDesctiption( "VILLAGERS_TRADE_{0}_DESCRIPTION_{1}", entity );
		}

		public static string GetForeignTraderDescription( this ItemEntity entity )
		{
			return GetRandomProfDesctiption( "FOREIGN_TRADERS_{0}_DESCRIPTION_{1}", entity );
		}

		public static string GetBubbleSpeech( this ItemEntity entity )
		{
			return GetRandomProfDesctiption( "PROF_BUBBLE_{0}_SPEECH_{1}", entity );
		}

		public static string GetVillageTraderSpeech( this ItemEntity entity )
		{
			var variant = UnityEngine.Random.Range( 0, 5 );
			return Lang.GetText( string.Format( "VILLAGERS_TRADE_RANDOM_{0}", variant ) );
		}

		/// <summary>
		/// Collects keys numbered 0, 1, 2 and so on while the language returns text different from
		/// the key, stopping at the first missing entry or after 100. For example, if indices 0 and
		/// 1 are translated but 2 is not, one of those two keys is picked at random. If none are
		/// translated, the key for index 0 comes back. The result is the key, not its text.
		/// </summary>
		static string GetRandomProfDesctiption( string keyTemplate, ItemEntity entity )
		{
			var suited = DynamicArray<string>.Lazy.Get();
			string key = keyTemplate;
			for( int i = 0; i < 100; ++i )
			{
				key = string.Format( keyTemplate, entity.ID, i );
				string text = TextService.Language.GetText( key );
				if( key != text )
					suited.Add( key );
				else
					break;
			}

			var value = suited.Count > 0 ? suited.GetRandom() : key;
			DynamicArray<string>.Lazy.Return( ref suited );
			return value;
		}
	}

	public class WorldMapViewModel
		: PlayerViewModel
	{
		public readonly Dictionary< string, MapPartData > mapParts = new Dictionary< string, MapPartData >();

		/// <summary>
		/// Clears and refills mapParts on each call. Cities with no view id, or with a view id
		/// already taken, are logged and skipped, so the first city listed wins a shared view.
		/// Unavailable cities store the player-level condition as lockLevel only when it is
		/// positive.
		/// </summary>
		public void Update()
		{
			mapParts.Clear();
			CityMapEntity mainCity = GameData.Cities.GetByKey2(GameLevels.Default);
			var player = Player;
			foreach( var cityEntity in GameData.Cities )
			{
				if (cityEntity == null)
					continue;
				
				if (String.IsNullOrEmpty (cityEntity.view)) {
					Debug.LogError (String.Format("Fail: Content chief executive manager forgot to define city view id for: {0}", cityEntity.Name));
					continue;
				}
				var data = new MapPartData { city = cityEntity };

				bool isAvailable = cityEntity.conditions.SatisfyAll(player);
				if( !isAvailable )
				{
					int lockLevel = cityEntity.conditions.PlayerLevelCondition();
					if( lockLevel > 0 )
						data.lockLevel = lockLevel;
				}

				data.isAvailable = isAvailable;
				data.viewId = cityEntity.view;

				if (mapParts.ContainsKey (data.viewId)) {
					Debug.LogError (String.Format("Fail: Content chief executive manager added multiple cities with same view: {0}", cityEntity.view));
					continue;
				}
				mapParts.Add (data.viewId, data);

				// Only the first trader able to live in this city is kept before the pooled list
				// is handed back.
				var traders = DynamicArray<TraderEntity>.Lazy.Get();
				PlayerTraders.GetCityTraderEntities(cityEntity.ID, traders);
				TraderEntity mainTrader = null;

				foreach (var trader in traders)
				{
					var cityAtivity = trader.CanLivesInCity(cityEntity.ID);
					if (cityAtivity)
					{
						mainTrader = trader;
						break;
					}
				}
				DynamicArray<TraderEntity>.Lazy.Return(traders);

				// The default-level city is the player's own island and gets no trader info.
				// Cities tagged for collections exchange or chest spawns take their icon from the
				// first item with the same tag instead of from a trader.
				data.isOwnIsland = cityEntity.ID == mainCity.ID;
				if( data.isOwnIsland )
					continue;

				if( TrySpecialProfesstional( data, GameTags.COLLECTIONS_EXCHANGE_CITY ) )
					continue;
				if( TrySpecialProfesstional( data, GameTags.CHESTS_SPAWN_CITY ) )
					continue;
			
				if( !FillByTrader( data, mainTrader ) )
					Debug.LogError (string.Format("Fail: Content chief executive manager forgot to add trader for city: {0}", cityEntity.view));
			}
		}

		public bool PlayerOnOwnIsland 
		{
			get
			{
				CityMapEntity mainCity = GameData.Cities.GetByKey2(GameLevels.Default);
				return Player.City.ID == mainCity.ID;
			}
		}

		bool FillByTrader( MapPartData partData, TraderEntity trader )
		{
			if( trader == null )
				return false;

			var player = Player;
			partData.traderIcon = trader.ProfEntity.GetProfCircleIcon();
			var profData = player.Staff.GetProf( trader.ProfEntity );
			// A professional with no staff data on the player shows friendship level 1.
			partData.traderFriendshipLevel = profData != null ? profData.Proficiency.Level : 1;
			partData.availableResourcesToTrade = new DynamicArray<GameEntityCount>();
			// At most one resource is listed per trade that includes this city. A craft trade adds
			// the first reward of its job; an item trade adds its item if it resolves for this
			// player and trader, and otherwise the next entry is tried.
			foreach( var trade in trader.trades )
			{
				if( !trade.cities.Contains( partData.city.ID ) )
					continue;

				foreach( var itemToTrade in trade.items )
				{
					var craftTrade = itemToTrade as TradeItemEntity;
					if( craftTrade != null )
					{
						var job = GameData.Jobs.GetByID( craftTrade.tradeID );
						partData.availableResourcesToTrade.Add( job.reward[ 0 ].Reward );
						break;
					}
					var itemTrade = itemToTrade as BaseItemTradeItemEntity;
					if( itemTrade != null )
					{
						var item = itemTrade.GetItem( player, trader );
						if( item == null )
							continue;
						
						partData.availableResourcesToTrade.Add( new GameEntityCount( item ) );
						break;
					}
				}
			}

			return true;
		}

		bool TrySpecialProfesstional( MapPartData part, Tag gameTag )
		{
			var items = GameData.Items;
			if( part.city.HasTag( gameTag ) )
			{
				foreach( var item in items )
				{
					if( item.HasTag( gameTag ) )
					{
						part.traderIcon = item.GetProfCircleIcon();
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Unavailable parts give Lock, bought ones give Visit, and unbought ones give Buy. A city
		/// with a null or empty price is instead bought at once and the method re-evaluates it; a
		/// non-zero purchase result returns None.
		/// </summary>
		public WorldMapDialogType ProcessClickReaction( MapPartData mapData )
		{
			if (mapData == null)
				return WorldMapDialogType.None;

			if (mapData.isAvailable) {
				if (!mapData.IsBought) {
					var city = mapData.city;
					if (city == null) {
						return WorldMapDialogType.None;
					}
					var isAutoBuy = city.price == null || city.price.Count == 0;
					if (isAutoBuy) {
						
						if (GameService.ActivePlayerService == null) {
							return WorldMapDialogType.None;
						}
						var result = GameService.ActivePlayerService.BuyCity (city);
						if (result != 0) {
							Debug.LogError ("Can't buy city, result: " + result);
							return WorldMapDialogType.None;
						}
						return ProcessClickReaction (mapData);
					}

					return WorldMapDialogType.Buy;
				}
				return WorldMapDialogType.Visit;
			}
			return WorldMapDialogType.Lock;
		}

		/// <summary>
		/// The exchange deals with the city, and CheckExhangeSuccess runs on success: it buys the
		/// city, logs a non-zero result, then tries to travel there.
		/// </summary>
		public void BuyIsland(MapPartData mapData)
		{
			new Exchange<CityMapEntity>()
				.ContextAsDeal(mapData.city)
				.Success(CheckExhangeSuccess)
				.ResolveNew();
		}

		void CheckExhangeSuccess(CityMapEntity cityEntity)
		{
			var result = GameService.ActivePlayerService.BuyCity (cityEntity);
			if (result != 0) {
				Debug.LogError ("Can't buy city, result: " + result);
			}
			GoToIsland (cityEntity.ID);
		}

		/// <summary>
		/// Travel happens only when the player's country has this city and it is unlocked;
		/// otherwise nothing happens.
		/// </summary>
		public void GoToIsland(int cityId)
		{
			var player = Player;
			var city = player.country.Cities.TryGet(cityId);
			if( city != null && city.Entity.Unlocked )
				GameService.Active.GoToCity( city );
		}
	}
}
