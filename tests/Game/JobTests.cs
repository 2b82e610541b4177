/*
 * Tests that load a test game and drive building placement, storage, quests, village, world and
 * trader trades, and localisation through the game's services and events. They then assert on the
 * player's inventory, coins, money, XP and quest state. Each test loads its own game, through
 * TestGame.Load or a city-scene loader, and Dispose unloads it afterwards. Trades need
 * QuestService.UpdatePlayerQuests before the trade manager initialises, and StartQuestTrade keeps
 * that order. Trader managers live in statics and service bindings, so tests that build their own
 * first set the earlier one aside with SceneTraders.Forget.
 */
using System;
using System.IO;
using System.Linq;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.Commands;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Windows.IslandTrader.Elements;
using Brineria.MVCS;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Project.Game.Configuration;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Brineria.Tests.Game
{
	/// <summary>
	/// xUnit runs tests of one collection one at a time, which matters here because these tests
	/// share the engine's static managers and service bindings.
	/// </summary>
	[Collection("Engine")]
	public class JobTests : IDisposable
	{
		/// <summary>
		/// In a freshly loaded game Wood has a storage of capacity 50 and accepts deposits, while a
		/// deposit of Ore is refused, as the storage test asserts.
		/// </summary>
		static readonly GameEntity Wood = GameEntity.Item(10001);
		static readonly GameEntity Ore = GameEntity.Item(10002);

		/// <summary>
		/// xUnit makes a new instance for each test and disposes it afterwards, so each test's
		/// loaded game is unloaded before the next one loads.
		/// </summary>
		public void Dispose()
		{
			TestGame.Unload();
		}

		[Fact]
		public void PlacedBuildingHoldsItsCellsAndASecondPlacementOnThemIsRefused()
		{
			TestGame.Load();
			TestGame.ArrangeGrid();
			// One frame lets the arranged grid's components start before the placement tool and
			// building manager are used.
			EngineLoop.RunFrame();
			var manager = Services.Get<IBuildingManager>();

			var sawmill = GameData.Buildings.GetByID(1002);
			var tool = BuildingPlacementTool.Mono;

			// The spot search starts at the origin. Its second run below returns a spot outside
			// the first building's cells, which proves those cells now count as taken.
			var first = tool.FindSpotForBuilding(sawmill, Vector3.zero).buildingSpot;
			var placed = tool.PlaceBuilding(sawmill.ID, first);

			var cells = placed.BuildingMovementResult.OccupiedCells;
			Assert.Equal(4, cells.Count);
			Assert.All(cells, cell => Assert.Same(placed, GridCellManager.Mono.confirmedBuildings[cell]));

			var second = tool.PlaceBuilding(sawmill.ID, tool.FindSpotForBuilding(sawmill, Vector3.zero).buildingSpot);
			Assert.Empty(second.BuildingMovementResult.OccupiedCells.Intersect(cells));

			var placedCount = manager.PlacedBuildings.Count;
			// The new building is moved onto the first one's rotation and position after creation.
			// With the conflict test on, Build returns null and the placed count stays the same.
			var onTop = manager.Build(new BuildingAddingParam(sawmill.ID)
			{
				testForPlacementConflicts = true,
				actionAfterCreating = building =>
				{
					building.ChangeRotation(first.rotation);
					building.ChangePosition(first.position);
				}
			});
			Assert.Null(onTop);
			Assert.Equal(placedCount, manager.PlacedBuildings.Count);
		}

		[Fact]
		public void StorageTakesItsCapacityFromTheConfigAndRefusesMore()
		{
			var player = TestGame.Load();
			var service = GameService.ActivePlayerService;

			// Deposit returns 0 when it accepts and a negative value when it refuses. 48 wood fits
			// in the capacity of 50.
			Assert.Equal(0, service.Deposit(Wood, 48));
			Assert.True(service.Deposit(Ore, 3) < 0);

			var storage = player.Inventory.GetStorage(Wood);
			Assert.Equal(50, storage.Capacity);
			Assert.Equal(48, player.Inventory.Count(Wood));
			Assert.Equal(0, player.Inventory.Count(Ore));
		}

		[Fact]
		public void StorageUpgradePaysTheNextLevelAndIsRefusedWhenThePlayerCannotPay()
		{
			var player = TestGame.Load();
			var service = GameService.ActivePlayerService;
			service.Deposit(Wood, 1);
			var storage = player.Inventory.GetStorage(Wood);
			var coins = player.Coins;

			// Going to level 2 costs 15 coins and lifts capacity from 50 to 75. A fresh player
			// holds 20 coins, so 5 are left afterwards.
			Assert.Equal(0, service.ResizeStorage(storage.type));
			Assert.Equal(75, storage.Capacity);
			Assert.Equal(coins - 15, player.Coins);

			// The third level asks 20 coins; 5 are left.
			Assert.True(service.ResizeStorage(storage.type) < 0);
			// A refused upgrade changes nothing: capacity, level and coins all stay as they were.
			Assert.Equal(75, storage.Capacity);
			Assert.Equal(2, storage.Level);
			Assert.Equal(coins - 15, player.Coins);
		}

		[Fact]
		public void QuestTaskAdvancesOnlyOnTheItemItWaitsForAndPaysOnCompletion()
		{
			var player = TestGame.Load();
			var service = GameService.ActivePlayerService;
			QuestService.UpdatePlayerQuests();
			var quest = player.Quests.GetPlayerQuest(player.Quests.FindActiveQuestEntity(q => q.ID == 2), false);
			var task = quest.GetTasks()[0];
			var coins = player.Coins;

			// Quest 2's first task counts only wood. Two wood bring it to step 2, and the ore
			// deposit leaves it untouched.
			service.Deposit(Wood, 2);
			service.Deposit(Ore, 1);
			Assert.Equal(2, task.Step);
			Assert.False(player.Quests.HasDone(2));

			// The third wood finishes the task, which completes quest 2 and pays its 7 coins at
			// once.
			service.Deposit(Wood, 1);
			Assert.True(player.Quests.HasDone(2));
			Assert.Equal(coins + 7, player.Coins);
		}

		/// <summary>
		/// Quest 2 pays as it completes and its window holds the quest queue: quest 3, whose trade
		/// is done meanwhile, completes once OK closes the window; X closes quest 3's.
		/// </summary>
		[Fact]
		public void QuestsTwoAndThreeBothCompleteAndPayOnceTheQuestCompleteWindowCloses()
		{
			PetsAndNpcTests.LoadCityWithNpcs();
			// Loading the language lets the window's description show resolved text such as
			// "Timber" rather than its key.
			Main.LoadLanguage(ConfigSourceType.Local);
			var player = GameService.ActivePlayer;
			var window = TestGame.QuestCompleteWindow();
			var service = GameService.ActivePlayerService;
			var trade = Assert.Single(player.Trades.ActiveVillageTrades, it => it.OnQuest && it.GetQuestData().ID == 3);
			var coins = player.Coins;

			// Three wood complete quest 2. The frames let the quest-complete window open for it.
			service.Deposit(Wood, 3);
			service.Deposit(Ore, 1);
			EngineLoop.RunFrames(10);
			Assert.True(player.Quests.HasDone(2));
			Assert.Equal(coins + 7, player.Coins);
			Assert.True(window.Visible);
			Assert.Contains("Timber", window.transform.Find("description-text").GetComponent<Text>().text);

			// Quest 3's trade completes while quest 2's window is open, but the quest itself stays
			// undone until that window's OK button is tapped.
			Context.Game.Emit(new DoCompleteTradeTaskEvent { trade = trade });
			EngineLoop.RunFrames(10);
			var xp = player.XP;
			Assert.True(trade.IsComplete);
			Assert.False(player.Quests.HasDone(3));

			// OK completes quest 3 (5 XP) and the same window then shows quest 3, so a second
			// close with X is needed to hide it.
			TestGame.Tap(window.transform.Find("ok-button").gameObject);
			EngineLoop.RunFrames(30);
			Assert.True(player.Quests.HasDone(3));
			Assert.Equal(xp + 5, player.XP);
			Assert.True(window.Visible);
			Assert.Equal(3, window.Data.Quest.ID);

			TestGame.Tap(window.transform.Find("x-button").gameObject);
			EngineLoop.RunFrames(30);
			Assert.False(window.Visible);
			Assert.False(QuestService.LockQuests());
		}

		[Fact]
		public void CompletedQuestTradeTakesItsPriceFromStorageAndPaysItsReward()
		{
			var player = TestGame.Load();
			var trade = StartQuestTrade(player);
			// Two wood pay the trade's price and the ore is extra. The asserts below show that
			// only the asked wood is taken and the ore stays.
			GameService.ActivePlayerService.Deposit(Wood, 2);
			GameService.ActivePlayerService.Deposit(Ore, 1);
			var money = player.Money;
			var reward = trade.Reward.array[0].item;
			Assert.Equal(GameEntity.Money, reward.entity);

			Context.Game.Emit(new DoCompleteTradeTaskEvent { trade = trade });

			Assert.Equal(0, player.Inventory.Count(Wood));
			Assert.Equal(1, player.Inventory.Count(Ore));
			Assert.Equal(money + reward.count, player.Money);
			Assert.DoesNotContain(trade, player.Trades.ActiveVillageTrades);
			Assert.True(player.Quests.HasDone(trade.GetQuestData()));
		}

		[Fact]
		public void TradeWithoutTheAskedResourcesIsRefusedAndStaysOpen()
		{
			var player = TestGame.Load();
			var trade = StartQuestTrade(player);
			GameService.ActivePlayerService.Deposit(Wood, 1);
			var money = player.Money;

			// One wood is short of the price, so the exchange returns a negative value and leaves
			// the inventory, the money and the open trade untouched.
			Assert.True(GameService.ActivePlayerService.ExchangeTrade(trade, false) < 0);

			Assert.Equal(1, player.Inventory.Count(Wood));
			Assert.Equal(money, player.Money);
			Assert.Contains(trade, player.Trades.ActiveVillageTrades);
			Assert.False(trade.IsComplete);
		}

		[Fact]
		public void VillageOrderAsksForWhatTheCityProducesAndIsNotRepeatedWhileItIsOpen()
		{
			var player = TestGame.Load();
			TestGame.ArrangeGrid();
			EngineLoop.RunFrame();
			// The player is marked past the primary tutorial, and the sawmill is built and opened
			// so the city produces wood before any orders are made.
			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			var sawmill = GameData.Buildings.GetByID(1002);
			var tool = BuildingPlacementTool.Mono;
			var building = tool.PlaceBuilding(sawmill.ID, tool.FindSpotForBuilding(sawmill, Vector3.zero).buildingSpot).PlayerBuildingEntity;
			Assert.Equal(0, player.City.Build(building));
			player.City.OpenBaseConstruction(building);
			// A pooled buffer an earlier user left holding weights past the shipped tier.
			var stale = DynamicArray<float>.Lazy.Get();
			stale.AddRange(new[] { 0f, 1000f });
			DynamicArray<float>.Lazy.Return(ref stale);

			StartQuestTrade(player);
			// Initialising the trades makes the normal village order alongside quest 3's trade,
			// and that order asks for wood alone.
			var order = Assert.Single(player.Trades.ActiveVillageTrades, trade => !trade.OnQuest);
			Assert.Equal(PlayerTradeType.Normal, order.type);
			Assert.Equal(Wood, Assert.Single(order.Price).entity);

			// The level's one normal order is open, so the next update makes no other.
			TradeManager.Mono.ForceValidateVillageTradesNowInstantNoAlloc();
			Assert.Equal(new[] { order }, player.Trades.ActiveVillageTrades.Where(trade => !trade.OnQuest));
		}

		[Fact]
		public void WorldMarketOffersTheShippedItemsAndBuyingOnePaysItsPrice()
		{
			var player = TestGame.Load();
			TradeManager.Mono.Initialize();
			// Initialize comes before InitializeTrades, which fills the world trades. The first
			// trade of the first group is priced in money only.
			TradeManager.Mono.InitializeTrades();
			Assert.NotEmpty(player.Trades.WorldTrades);
			var trade = player.Trades.WorldTrades.array[0].Trades.array[0];
			var price = Assert.Single(trade.Price);
			var reward = trade.Reward.array[0].item;
			Assert.Equal(GameEntity.Money, price.entity);
			var money = player.Money;

			Context.Game.Emit(new DoCompleteWorldTradeEvent { trade = trade });

			Assert.True(trade.IsComplete);
			Assert.Equal(money - price.count, player.Money);
			// The inventory starts with none of the reward item, so its count afterwards equals
			// the reward count.
			Assert.Equal(reward.count, player.Inventory.Count(reward.entity));
		}

		[Fact]
		public void HomeTraderOffersItsTradeAndGoesOnCooldownOnceItIsDone()
		{
			var player = TestGame.Load();
			// The city scene holds the traders manager; the city view initializes its traders.
			SceneTraders.Forget();
			new GameObject("Traders").AddComponent<TradersManager>();
			TradersManager.Mono.Initialize();
			TradersManager.Mono.InitializeTraders();
			// The home trader is the one whose first location is where it lives. It has a single
			// location holding one slot, priced at 2 wood.
			var trader = Assert.Single(player.Traders.Traders, t => t.Locations.array[0].LivesHere);
			var home = Assert.Single(trader.Locations);
			Assert.True(home.LivesHere);
			var slot = Assert.Single(home.Trades);
			var trade = slot.PlayerTrade;
			Assert.Equal(new GameEntityCount(Wood, 2), Assert.Single(trade.Price));
			GameService.ActivePlayerService.Deposit(Wood, 2);
			var money = player.Money;

			// Completing the trade takes the 2 wood, pays money and puts the slot on cooldown
			// instead of removing it.
			Context.Game.Emit(new DoCompleteTradeTaskEvent { trade = trade });

			Assert.True(trade.IsComplete);
			Assert.True(slot.IsOnCooldown);
			Assert.Equal(0, player.Inventory.Count(Wood));
			Assert.True(player.Money > money);
		}

		/// <summary>
		/// The home trader's trade, its reward ore that unlocks at level 5, shows in the trader's list
		/// as locked until that level.
		/// </summary>
		[Fact]
		public void HomeTradeWhoseRewardUnlocksLaterShowsLockedInTheTradersList()
		{
			var collections = File.ReadAllText(Path.Combine(SettingsTests.DataFolder(), "Resources", "Xml", "collections.xml"));
			// The shipped collections config is loaded with a minimum level of 5 added to the Ore
			// item, so ore stays locked for a fresh player.
			var player = TestGame.Load((ContentConfigID.Collections, collections.Replace("name=\"Ore\"", "name=\"Ore\" min_level=\"5\"")));
			SceneTraders.Forget();
			new GameObject("Traders").AddComponent<TradersManager>();
			TradersManager.Mono.Initialize();
			TradersManager.Mono.InitializeTraders();
			var trader = Assert.Single(player.Traders.Traders, t => t.Locations.array[0].LivesHere);
			var slot = Assert.Single(trader.Locations.array[0].Trades);
			// The slot's reward is replaced with 1 ore so that the list has a locked reward to
			// show.
			slot.PlayerTrade.Reward.array[0].item = new GameEntityCount(Ore, 1);
			// The list as the trader window's prefab holds it: a row with its three states.
			var list = new GameObject("items-data-group", typeof(RectTransform));
			var row = TestGame.Child(list, "item");
			var onSale = TestGame.Child(row, "default-state");
			foreach (var name in new[] { "reject-button", "sell-button", "buy-button" })
				TestGame.Child(TestGame.Child(onSale, name), "label", typeof(Text));
			var cooldown = TestGame.Child(row, "speedup-state");
			TestGame.Child(cooldown, "time-required-label", typeof(Text));
			TestGame.Child(TestGame.Child(cooldown, "speedup-button"), "label", typeof(Text));
			var locked = TestGame.Child(row, "locked-state");
			TestGame.Child(TestGame.Child(locked, "reputation-widget"), "value", typeof(Text));
			TestGame.Child(TestGame.Child(locked, "item-widget"), "icon", typeof(Image));
			var description = TestGame.Child(locked, "lock-description-text", typeof(Text));
			var group = list.AddComponent<IslandTraderDataGroup>();
			group.Initialize();

			// With the reward locked, the row shows its locked state with the unlock level and
			// hides the on-sale state.
			group.SetData(new[] { slot });

			Assert.True(locked.activeSelf);
			Assert.False(onSale.activeSelf);
			Assert.Equal("It's will be available at level 5", description.GetComponent<Text>().text);
		}

		[Fact]
		public void VisitingTraderArrivesByItsCanoeAtTheTradingCanoeAndLeavesOnceItsTradeIsDone()
		{
			// The city scene holds the traders manager; the city view initializes its traders.
			SceneTraders.Forget();
			PetsAndNpcTests.LoadCityWithNpcs();
			var player = GameService.ActivePlayer;
			var trader = Assert.Single(player.Traders.Traders, t => !t.Locations.array[0].LivesHere);
			var visit = Assert.Single(trader.Locations);
			Assert.False(visit.PresentHereNow);
			var tool = BuildingPlacementTool.Mono;
			// Buildings 1002 and 1005 are built and opened. The visitor's port afterwards is
			// building 1005.
			foreach (var id in new[] { 1002, 1005 })
			{
				var entity = GameData.Buildings.GetByID(id);
				var building = tool.PlaceBuilding(id, tool.FindSpotForBuilding(entity, Vector3.zero).buildingSpot).PlayerBuildingEntity;
				Assert.Equal(0, player.City.Build(building));
				player.City.OpenBaseConstruction(building);
			}

			// The visitor is away for its cooldown first; its return time comes.
			visit.CooldownTimer.CompleteByTime(GameTime.UnixTime());
			EngineLoop.RunFrames(2);

			Assert.True(visit.PresentHereNow);
			Assert.Equal(1005, trader.CurrentPort.BuildingID);
			Assert.NotNull(NpcManager.Mono.GetRuntimeTransport(canoe => canoe.model.TraderID == trader.EntityID));
			Assert.NotNull(NpcManager.Mono.GetProfessional(trader.Prof));
			var trade = Assert.Single(visit.Trades).PlayerTrade;
			var price = Assert.Single(trade.Price);
			Assert.Equal(Wood, price.entity);
			GameService.ActivePlayerService.Deposit(Wood, price.count);
			// The visit config's extra reward for a normal trade: coins.
			Assert.Contains(GameEntity.Coins, trade.Reward.array.Take(trade.Reward.size).Select(reward => reward.item.entity));

			// One frame after the trade completes, the visitor is no longer present.
			Context.Game.Emit(new DoCompleteTradeTaskEvent { trade = trade });
			EngineLoop.RunFrame();

			Assert.True(trade.IsComplete);
			Assert.Equal(0, player.Inventory.Count(Wood));
			Assert.False(visit.PresentHereNow);
		}

		[Fact]
		public void ShippedJobsQuestsAndChallengesShowTheirEnglishTexts()
		{
			TestGame.Load();
			Context.Game.Emit(new SwitchLanguageEvent { languageId = "en" });
			// The keys are every job caption, every quest name and description, and every
			// challenge name in the shipped data.
			var keys = GameData.Jobs.Select(job => job.caption)
				.Concat(GameData.Quests.SelectMany(quest => new[] { quest.Name, quest.Description }))
				.Concat(GameData.Challenges.Select(challenge => challenge.Name));
			// A key without its text shows as the key itself.
			Assert.All(keys, key => Assert.NotEqual(key, Lang.GetText(key)));
		}

		/// <summary>
		/// The traders manager is kept in a static once found; an earlier test's is set aside.
		/// </summary>
		class SceneTraders : TradersManager
		{
			/// <summary>
			/// Unbinding the service and clearing the inherited static lets the next TradersManager
			/// created in a scene register as the one Mono returns.
			/// </summary>
			public static void Forget()
			{
				Services.Unbind<TradersManager>();
				mono = null;
			}
		}

		/// <summary>
		/// What the city view does once its level is loaded: quests first, then the trades they
		/// ask for (quest 3 asks for the wood trade job 10001).
		/// </summary>
		static PlayerTrade StartQuestTrade(Player player)
		{
			// The quests must be updated first so that initialising the trades creates quest 3's
			// trade. Single fails unless exactly one such trade is open.
			QuestService.UpdatePlayerQuests();
			TradeManager.Mono.Initialize();
			TradeManager.Mono.InitializeTrades();
			return Assert.Single(player.Trades.ActiveVillageTrades, trade => trade.OnQuest && trade.GetQuestData().ID == 3);
		}
	}
}
