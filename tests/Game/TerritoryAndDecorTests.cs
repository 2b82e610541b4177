using System;
using System.Collections.Generic;
using System.IO;
using Brineria.Game.AI;
using Brineria.Game.Config;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.Commands;
using Brineria.Game.Jobs;
using Brineria.Game.Trades;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using CityBuilder.Building.Editing;
using CityBuilder.Managers;
using Brineria.Game.UI.uGUI.Windows.Territory;
using Brineria.UI;
using BRARIMEX.Utility;
using Project.Game.Configuration;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Brineria.Tests.TestGame;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class TerritoryAndDecorTests : IDisposable
	{
		const int Territory = 21001;

		public void Dispose()
		{
			TestGame.Unload();
		}

		[Fact]
		public void BuyingALockedTerritoryInItsWindowPaysItsPriceAndOpensIt()
		{
			var player = ContractTests.LoadCity();
			// The expand window is not offered during the primary tutorial; this player is past it.
			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			new GameObject("context", typeof(RectTransform)).AddComponent<uGUIConstructionContextController>();
			var territory = player.City.Map.Territories[Territory].TerritoryEntity;
			Assert.False(player.City.IsTerritoryUnlocked(Territory));
			var money = player.Money;

			var window = ArrangeLockedTerritoryWindow();

			Context.Game.Emit(new ShowExpandTerritoryEvent { territory = territory });
			for (var i = 0; i < 30; i++)
				EngineLoop.RunFrame();
			Assert.True(window.Visible);
			Assert.Same(territory, window.data.territory);
			Assert.Equal(new GameEntityCount(GameEntity.Money, 50), window.data.cost);

			TestGame.Tap(window.transform.Find("buy-button").gameObject);
			// The open window fades out over a second (30 frames) before it hides.
			EngineLoop.RunFrames(40);

			Assert.True(player.City.IsTerritoryUnlocked(Territory));
			Assert.Equal(money - 50, player.Money);
			Assert.False(window.Visible);
			// The opened territory's veil goes.
			Assert.DoesNotContain(player.City.Entity.GetBuildings(), it => it.GetBuilding().IsTerritoryVeil);
			Assert.Null(player.City.Map.Territories[Territory].GetTerritoryExpand());

			Assert.True(WindowTools.territory.UnlockTerritory(territory) < 0);
			Assert.Equal(money - 50, player.Money);
		}

		/// <summary>
		/// What the store's tile emits when a building is picked, for one a cell wider than the
		/// open territory. The offer focuses on the locked territory's veil, which the default save
		/// places there.
		/// </summary>
		[Fact]
		public void BuildingThatFitsNowhereOpenIsNotPlacedAndTheLockedTerritoryIsOffered()
		{
			var buildings = File.ReadAllText(Path.Combine(SettingsTests.DataFolder(), "Resources", "Xml", "buildings.xml"));
			var player = ContractTests.LoadCity((ContentConfigID.Buildings, buildings.Replace("</Buildings>",
				"<Building id=\"21002\" name=\"Pier\" building_class=\"2\" buildZoneX=\"9\" buildZoneY=\"1\" neer=\"false\" tags=\"\" cidrop=\"\" spawn_cars=\"0\" /></Buildings>")));
			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			new GameObject("store").AddComponent<StoreUI>();
			new GameObject("context", typeof(RectTransform)).AddComponent<uGUIConstructionContextController>();
			var window = ArrangeLockedTerritoryWindow();

			Context.Game.Emit(new ConstructionSelectedEvent { item = GameData.Buildings.GetByID(21002) });
			for (var i = 0; i < 30; i++)
				EngineLoop.RunFrame();

			Assert.Null(BuildService.Active.Construction);
			Assert.Same(player.City.Map.Territories[Territory].TerritoryEntity, window.data.territory);
		}

		/// <summary>
		/// The debug window's city decor buttons; a world decor of the city (one of no building)
		/// as DecorManager places it, two states: broken, then fixed.
		/// </summary>
		[Fact]
		public void CityDecorCheatsBreakFixAndHighlightTheDecorsOfNoBuilding()
		{
			Load();
			var entity = new DecorEntity { set = "city", states = new List<DecorStateEntity>
			{
				new DecorStateEntity { index = 0, views = new List<string> { "broken" } },
				new DecorStateEntity { index = 1, views = new List<string> { "fixed" } },
				new DecorStateEntity { index = 2, views = new List<string> { "fixed-flowers" } },
			} };
			var decor = Decor.Create(new GameObject("#WorldDecor#1"), new ModulePointEntity { type = ModulePointType.Decor, DecorEntity = entity, name = "fakeDecor#1" });
			decor.SwitchState(1);

			BuildingCheats.BreakCityDecors();
			Assert.Equal(0, decor.CurrentStateIndex);

			BuildingCheats.FixCityDecors();
			Assert.Equal(2, decor.CurrentStateIndex);

			// Highlighting puts the selection beam on the decor; turning it off returns the beam to its pool.
			var highlight = BuildingCheats.HighlightCityDecors();
			Assert.Single(UnityEngine.Object.FindObjectsOfType<ColorCylinderGfx>());
			UnityEngine.Object.Destroy(highlight);
			EngineLoop.RunFrame();
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<ColorCylinderGfx>());
		}

		[Fact]
		public void TerritoryWhoseLevelIsNotReachedStaysLockedAndCostsNothing()
		{
			var player = ContractTests.LoadCity((ContentConfigID.Cities,
				"<Cities><city id=\"1\" name=\"City-3\" string_id=\"CITY_HOME\" tags=\"\"><CameraBounds /><areas><area id=\"1\" />" +
				"<area id=\"21001\" cost=\"50\" level=\"5\" /></areas></city></Cities>"));
			var territory = player.City.Map.Territories[Territory].TerritoryEntity;
			var money = player.Money;

			Assert.False(WindowTools.territory.CanUnlockTerritory(territory));
			Assert.True(WindowTools.territory.UnlockTerritory(territory) < 0);

			Assert.False(player.City.IsTerritoryUnlocked(Territory));
			Assert.Equal(money, player.Money);
		}

		/// <summary>
		/// An area asking for a quest ("task") shows that quest's lock until the quest is done,
		/// and then its buy offer.
		/// </summary>
		[Fact]
		public void TerritoryLockedByAQuestIsOfferedForSaleOnlyOnceTheQuestIsDone()
		{
			var player = ContractTests.LoadCity((ContentConfigID.Cities,
				"<Cities><city id=\"1\" name=\"City-3\" string_id=\"CITY_HOME\" tags=\"\"><CameraBounds /><areas><area id=\"1\" />" +
				"<area id=\"21001\" cost=\"50\" task=\"2\" /></areas></city></Cities>"));
			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			new GameObject("context", typeof(RectTransform)).AddComponent<uGUIConstructionContextController>();
			var territory = player.City.Map.Territories[Territory].TerritoryEntity;
			var window = ArrangeLockedTerritoryWindow();

			Context.Game.Emit(new ShowExpandTerritoryEvent { territory = territory });
			EngineLoop.RunFrames(30);
			Assert.True(window.Visible);
			Assert.False(window.data.hasButton);
			Assert.Equal(TextService.ExpandTerritory.LockQuest(2), window.data.description);

			player.Quests.DoneQuestIds.Add(2);
			Context.Game.Emit(new ShowExpandTerritoryEvent { territory = territory });
			EngineLoop.RunFrames(30);
			Assert.True(window.data.hasButton);
			Assert.Equal(new GameEntityCount(GameEntity.Money, 50), window.data.cost);
		}

		[Fact]
		public void WorldDecorSpawnsInTheCityAndTappingItPaysItsWildlifeDropAndClearsIt()
		{
			// Services keep the first binding of a type: an earlier test's managers are set aside.
			SceneDecors.Forget();
			Assert.True(LoadCity(out var player));
			Services.Locator.Unbind(typeof(BuildingDisplayer));
			CityScene(typeof(DecorManager), typeof(SoundManager));
			ArrangeGrid();
			EngineLoop.RunFrames(200);

			// The manager's ticker spawns the shipped world job's decor on a free cell of the city.
			var job = DecorManager.Mono.GetRuntimeJob(GameData.Jobs.GetByID(1005));
			Assert.NotNull(job);
			var decor = job.decor;
			Assert.Equal(1, decor.CurrentStateIndex);
			Assert.NotNull(decor.AvaliableIcon);
			Assert.Contains(job.playerJob, player.City.playerJobs);
			var wood = player.Inventory.Count(GameEntity.Item(10001));

			decor.ClickOnDecor(null);
			EngineLoop.RunFrames(100);

			Assert.Equal(wood + 3, player.Inventory.Count(GameEntity.Item(10001)));
			Assert.Empty(player.City.playerJobs);
			Assert.Null(DecorManager.Mono.GetRuntimeJob(job.playerJob));
			Assert.True(decor.GameObject == null);
		}

		/// <summary>
		/// The locked-territory window as its prefab holds it, hidden until opened, and the city
		/// scene's building editor (an earlier test's is set aside).
		/// </summary>
		static LockedTerritoryWindow ArrangeLockedTerritoryWindow()
		{
			var root = new GameObject("locked-territory-window", typeof(RectTransform));
			Child(root, "title-text", typeof(Text));
			Child(root, "description-text", typeof(Text));
			var buy = Child(root, "buy-button");
			Child(buy, "label", typeof(Text));
			Child(buy, "value", typeof(Text));
			Child(buy, "icon", typeof(Image));
			Child(root, "x-button");
			var window = root.AddComponent<LockedTerritoryWindow>();
			Services.Locator.Unbind(typeof(INewSceneBuildingEditor));
			new GameObject("Editor").AddComponent<SceneBuildingEditor>();
			EngineLoop.RunFrame();
			window.Visible = false;
			return window;
		}

		class SceneDecors : DecorManager
		{
			public static void Forget()
			{
				Services.Unbind<DecorManager>();
				mono = null;
			}
		}
	}
}
