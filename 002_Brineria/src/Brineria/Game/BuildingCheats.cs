using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Game.UI;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
	public static class BuildingCheats
	{
		static Tickets.Ticket hiddenHovers;

		public static IEnumerable<BuildingClass> AvailableBuildingClasses
		{
			get
			{
				return Enum.GetValues(typeof(BuildingClass)).Cast<BuildingClass>()
					.Where(category => GameData.Buildings.Any(entity => entity.Category == category));
			}
		}

		static IEnumerable<PlayerBuilding> PlacedConstructions()
		{
			return Services.Get<IBuildingManager>().PlacedBuildings
				.Where(placing => !(placing is IPlacingRoad) && placing.PlayerBuildingEntity != null)
				.Select(placing => placing.PlayerBuildingEntity)
				.ToList();
		}

		public static void ClearCity()
		{
			GameService.Active.View.ActiveView.ClearCity();
		}

		public static void LoadDesertCity()
		{
			var view = GameService.Active.View.ActiveView;
			view.ClearCity();
			view.LoadCity();
		}

		public static void HideBuildingHovers()
		{
			if (hiddenHovers == null)
				hiddenHovers = GameTickets.BlockConstructionHovers.Create();
		}

		public static void ShowBuildingHovers()
		{
			if (hiddenHovers == null)
				return;
			hiddenHovers.Dispose();
			hiddenHovers = null;
		}

		public static void IncreaseFloor(PlayerBuilding construction)
		{
			if (construction == null || construction.HasMaxFloors())
				return;
			construction.Floors++;
			ContractService.AdvanceConstruction(construction);
		}

		public static void DecreaseFloor(PlayerBuilding construction)
		{
			if (construction == null)
				return;
			var minFloors = Mathf.Max(1, construction.GetBuilding().GetSettings().MinFloors);
			if (construction.Floors > minFloors)
				construction.Floors--;
		}

		public static void MaxFloorsAll()
		{
			foreach (var construction in PlacedConstructions())
			{
				while (!construction.HasMaxFloors())
					IncreaseFloor(construction);
			}
		}

		public static void RandomFloorsAll()
		{
			foreach (var construction in PlacedConstructions())
			{
				var steps = UnityEngine.Random.Range(0, construction.GetBuilding().GetSettings().MaxFloors + 1);
				for (var i = 0; i < steps && !construction.HasMaxFloors(); i++)
					IncreaseFloor(construction);
			}
		}

		public static void OpenBase()
		{
			foreach (var construction in PlacedConstructions())
			{
				if (!construction.IsOpen)
					ContractService.Cheats.OpenBaseConstruction(construction);
			}
		}
			public static void RandomDecorationsAll()
		{
			var contextWindow = ContextWindow.Mono;
			foreach (var construction in PlacedConstructions())
				contextWindow.DecorateConstruction(construction);
		}

		public static void SpawnAllPersistentDecorations()
		{
			Unsupported("SpawnAllPersistentDecorations");
		}

		public static void BreakCityDecors()
		{
			Unsupported("BreakCityDecors");
		}

		public static void FixCityDecors()
		{
			Unsupported("FixCityDecors");
		}

		public static void ToggleCityDecors()
		{
			foreach (var decor in RemoteComponents.FindObjectsOfType<Decor>())
			{
				if (decor.Building != null || decor.States.Count < 2)
					continue;
				decor.SwitchState((decor.CurrentStateIndex + 1) % decor.States.Count, -1, true);
			}
		}

		public static GameObject HighlightCityDecors()
		{
			Unsupported("HighlightCityDecors");
			return new GameObject("HighlightedDecors");
		}

		public static void LaunchAllContracts()
		{
			var commerce = new LazyService<PlayerCommerceService>().Service;
			foreach (var construction in PlacedConstructions())
			{
				if (construction.Contract != null || !construction.IsOpen)
					continue;
				var contract = commerce.CreateContract(construction, 1);
				if (contract != null && commerce.CanLaunchContract(contract) >= 0)
					commerce.LaunchContract(contract);
			}
		}

		public static void CollectAllContracts()
		{
			foreach (var construction in PlacedConstructions())
			{
				var uiBuilding = UIBuildingControl.ByEntity(construction);
				if (uiBuilding != null)
					uiBuilding.CollectMoney(true);
			}
		}

		public static void MeetThe(string profession, string name = null)
		{
			Unsupported("MeetThe " + (name ?? profession));
		}

		static void Unsupported(string cheat)
		{
			Debug.LogWarning("BuildingCheats: " + cheat + " has no effect in this build");
		}
	}
}
