/*
 * Static debug commands that act on the active city and its placed buildings: they reload the
 * city, toggle building hovers, change floors, open, decorate and launch or collect contracts,
 * switch city decor states, and start an NPC meeting. Most commands walk PlacedConstructions, a
 * snapshot of the non-road placings that have a player building. The hover block lives as a single
 * ticket in a static field between hiding and showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
	public static class BuildingCheats
	{
		/// <summary>
		/// Holds the hover-blocking ticket while hovers are hidden; null means hovers are shown.
		/// </summary>
		static Tickets.Ticket hiddenHovers;

		public static IEnumerable<BuildingClass> AvailableBuildingClasses
		{
			get
			{
				// Keeps only the classes used by at least one configured building.
				return Enum.GetValues(typeof(BuildingClass)).Cast<BuildingClass>()
					.Where(category => GameData.Buildings.Any(entity => entity.Category == category));
			}
		}

		static IEnumerable<PlayerBuilding> PlacedConstructions()
		{
			// ToList fixes the set up front, so the loops below iterate a copy rather than the
			// live collection.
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
			// A ticket is created only when none exists, so repeated calls do not stack blocks.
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
			// Stops once the floor count is at its maximum; each added floor also advances the
			// construction.
			if (construction == null || construction.HasMaxFloors())
				return;
			construction.Floors++;
			ContractService.AdvanceConstruction(construction);
		}

		public static void DecreaseFloor(PlayerBuilding construction)
		{
			if (construction == null)
				return;
			// At least one floor is kept even when MinFloors is 0; with MinFloors 3 and 5 floors,
			// one call leaves 4.
			var minFloors = Mathf.Max(1, construction.GetBuilding().GetSettings().MinFloors);
			if (construction.Floors > minFloors)
				construction.Floors--;
		}

		public static void MaxFloorsAll()
		{
			foreach (var construction in PlacedConstructions())
			{
				// Relies on IncreaseFloor raising Floors on each pass until HasMaxFloors holds.
				while (!construction.HasMaxFloors())
					IncreaseFloor(construction);
			}
		}

		public static void RandomFloorsAll()
		{
			foreach (var construction in PlacedConstructions())
			{
				// The int Range excludes its upper bound, so steps runs from 0 to MaxFloors; with
				// MaxFloors 4, it is 0 to 4, and the loop still stops at the maximum.
				var steps = UnityEngine.Random.Range(0, construction.GetBuilding().GetSettings().MaxFloors + 1);
				for (var i = 0; i < steps && !construction.HasMaxFloors(); i++)
					IncreaseFloor(construction);
			}
		}

		public static void OpenBase()
		{
			foreach (var construction in PlacedConstructions())
			{
				// Only buildings that are not open yet are opened.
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
			foreach (var placing in Services.Get<IBuildingManager>().PlacedBuildings)
			{
				if (placing is IPlacingRoad || placing.PlacingWrapper == null || placing.PlacingWrapper.complexBuilding == null)
					continue;
				placing.PlacingWrapper.complexBuilding.FillPersistentDecorSlots(true);
			}
		}

		static IEnumerable<Decor> CityDecors()
		{
			// City decor means decor tied to no building that has at least two states to switch
			// between.
			return RemoteComponents.FindObjectsOfType<Decor>().Where(decor => decor.Building == null && decor.States.Count >= 2);
		}

		public static void BreakCityDecors()
		{
			foreach (var decor in CityDecors())
				decor.SwitchState(0, -1, true);
		}

		public static void FixCityDecors()
		{
			foreach (var decor in CityDecors())
				decor.SwitchState(decor.States.Count - 1, -1, true);
		}

		public static void ToggleCityDecors()
		{
			foreach (var decor in RemoteComponents.FindObjectsOfType<Decor>())
			{
				if (decor.Building != null || decor.States.Count < 2)
					continue;
				// Wraps to state 0 after the last one: with 3 states, index 2 goes to 0.
				decor.SwitchState((decor.CurrentStateIndex + 1) % decor.States.Count, -1, true);
			}
		}

		public static GameObject HighlightCityDecors()
		{
			// The returned object owns the highlight: destroying it runs OnDestroy, which turns
			// the highlights off.
			var highlighted = new GameObject("HighlightedDecors").AddComponent<HighlightedDecors>();
			highlighted.decors = CityDecors().ToList();
			foreach (var decor in highlighted.decors)
				decor.Highlight(true, Color.yellow, true);
			return highlighted.gameObject;
		}

		class HighlightedDecors : MonoBehaviour
		{
			public List<Decor> decors;

			void OnDestroy()
			{
				foreach (var decor in decors)
					decor.Highlight(false);
			}
		}

		public static void LaunchAllContracts()
		{
			var commerce = new LazyService<PlayerCommerceService>().Service;
			foreach (var construction in PlacedConstructions())
			{
				// Skips buildings that already run a contract or are not open.
				if (construction.Contract != null || !construction.IsOpen)
					continue;
				var contract = commerce.CreateContract(construction, 1);
				// A negative CanLaunchContract result blocks the launch; zero or more lets it go
				// ahead.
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

		/// <summary>
		/// The mayor or the professional of that name spawns and talks, playing its first-meeting
		/// intro when the player has not met it yet.
		/// </summary>
		public static void MeetThe(string profession, string name = null)
		{
			var npcManager = Services.Get<NpcManager>();
			if (npcManager == null)
				return;
			npcManager.UpdateRuntimeFromModel();
			// The Mayor is looked up on its own; any other profession matches the professional
			// whose entity name equals it.
			RuntimeNpc npc = profession == "Mayor"
				? NpcTools.GetMayor()
				: npcManager.GetProfessional(x => x.model != null && x.model.Entity != null && x.model.Entity.Name == profession);
			// A negative result from the silent spawn means there is no view, so no dialog starts.
			if (npc == null || npc.TrySilentSpawnView() < 0)
				return;
			// The dialog starts under the given name, or under the profession when no name is
			// given.
			new NpcDialog(npc) { playIntro = true }.Start(name ?? profession);
		}
	}
}
