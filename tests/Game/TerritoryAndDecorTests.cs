using System;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using CityBuilder.Building.Editing;
using CityBuilder.Grid;
using CityBuilder.Managers;
using Brineria.Game.UI.uGUI.Windows.Territory;
using Brineria.UI;
using Project.Game.Configuration;
using UnityEngine;
using UnityEngine.EventSystems;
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
			var territory = player.City.Map.Territories[Territory].TerritoryEntity;
			Assert.False(player.City.IsTerritoryUnlocked(Territory));
			var money = player.Money;

			var window = ArrangeLockedTerritoryWindow();

			Context.Game.Emit(new ShowExpandTerritoryEvent { territory = territory });
			for (var i = 0; i < 30; i++)
				EngineLoop.RunFrame();
			Assert.Same(territory, window.data.territory);
			Assert.Equal(new GameEntityCount(GameEntity.Money, 50), window.data.cost);

			ExecuteEvents.Execute(window.transform.Find("buy-button").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			for (var i = 0; i < 30; i++)
				EngineLoop.RunFrame();

			Assert.True(player.City.IsTerritoryUnlocked(Territory));
			Assert.Equal(money - 50, player.Money);
			Assert.False(window.Visible);

			Assert.True(WindowTools.territory.UnlockTerritory(territory) < 0);
			Assert.Equal(money - 50, player.Money);
		}

		/// <summary>
		/// What the store's tile emits when a building is picked, for one a cell wider than the
		/// open territory. The locked territory holds its veil (the building its save places there,
		/// with the control its prefab carries), on which the offer focuses.
		/// </summary>
		[Fact]
		public void BuildingThatFitsNowhereOpenIsNotPlacedAndTheLockedTerritoryIsOffered()
		{
			var player = ContractTests.LoadCity((ContentConfigID.Buildings,
				"<Buildings><Building id=\"21002\" name=\"Pier\" building_class=\"2\" buildZoneX=\"9\" buildZoneY=\"1\" neer=\"false\" tags=\"\" cidrop=\"\" spawn_cars=\"0\" />" +
				"<Building id=\"21003\" name=\"Veil\" building_class=\"2\" buildZoneX=\"2\" buildZoneY=\"2\" neer=\"false\" tags=\"TERRITORY_VEIL\" cidrop=\"\" spawn_cars=\"0\" /></Buildings>"));
			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			var veil = BuildingPlacementTool.Mono.PlaceBuilding(21003, new BuildingSpot { position = GridCell.Get(8, 2).Pivot, rotation = PlacableRotation.NorthWest });
			veil.GetUnitOfWork().Dispose();
			var control = veil.PlacingWrapper.RootGameObject.AddComponent<UIBuildingControl>();
			control.ViewMode = GameViewMode.Main;
			control.Init(veil.PlacingWrapper);
			veil.BuildingIconManager = control;
			new GameObject("store").AddComponent<StoreUI>();
			new GameObject("context", typeof(RectTransform)).AddComponent<uGUIConstructionContextController>();
			var window = ArrangeLockedTerritoryWindow();

			Context.Game.Emit(new ConstructionSelectedEvent { item = GameData.Buildings.GetByID(21002) });
			for (var i = 0; i < 30; i++)
				EngineLoop.RunFrame();

			Assert.Null(BuildService.Active.Construction);
			Assert.Same(player.City.Map.Territories[Territory].TerritoryEntity, window.data.territory);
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
		/// The locked-territory window as its prefab holds it, and the city scene's building editor
		/// (an earlier test's is set aside).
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
			return window;
		}
	}
}
