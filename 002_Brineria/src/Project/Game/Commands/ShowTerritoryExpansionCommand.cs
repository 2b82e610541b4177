/*
 * Handles a building that has no valid spot. It scans the player's territories for the first one
 * that is still locked, whose conditions the player meets and that has enough building-zone cells
 * of the building's purpose. For that territory it opens the territory assist and, if that
 * succeeds, emits ShowExpandTerritoryEvent. The helpers read the player, footprint size and
 * purpose stored by Execute.
 */
using CityBuilder.Building.Editing;
using Brineria;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.IO;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.Services;
using Promises;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Project.Game.Commands
{
	public class ShowTerritoryExpansionCommand : EventCommand<ShowTerritoryExpansionEvent>
	{
		protected BuildingEntity building;

		protected int constructionSize;
		protected AreaPurpose constructionArea;

		protected Player player;

		static ShowTerritoryExpansionCommand()
		{
			BRARIMEX.Factory.Initialize(
				type: typeof(ShowTerritoryExpansionCommand),
				req: delegate
				{
					return new ShowTerritoryExpansionCommand();
				});
		}

		public override void Execute(IEvent e, ShowTerritoryExpansionEvent data)
		{
			player = GameService.ActivePlayer;

			// Without an active player nothing is stored or emitted.
			if (player == null)
				return;

			building = data.building;
			// Footprint cell count; a 2 by 3 building needs 6 cells.
			constructionSize = building.SizeX * building.SizeY;
			constructionArea = BuildZoneHelper.FromEntity(building);

			PlayerCity playerCity = player.City;

			foreach (var territoryPair in playerCity.Map.Territories)
			{
				var territory = territoryPair.Value;

				if (!IsAcceptableTerrirtory(territory.TerritoryEntity) || !IsEnoughSpaceInTerritory(territory))
					continue;

				int openResult = TaskService.OpenTerritoryAssist(territory);
				if (openResult >= 0)
					Context.Game.Emit(new ShowExpandTerritoryEvent { territory = territory.TerritoryEntity });

				// Only the first qualifying territory is tried, even when opening the assist
				// fails.
				break;
			}
		}


		//================================================================

		bool IsEnoughSpaceInTerritory(MapTerritory territory)
		{
			// Counts matching cells anywhere in the territory, contiguous or not, and returns true
			// once the count reaches constructionSize. A size of 6 with only 5 matching cells
			// gives false.
			int foundSpace = 0;

			foreach (var gridCell in territory.Area)
			{
				var zone = player.City.Map.GetBuildingZone(gridCell.X, gridCell.Y);
				if (zone == null)
					continue;

				if (zone.AreaPurpose == constructionArea)
					foundSpace += 1;

				if (foundSpace >= constructionSize)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Acceptable only while the territory is still locked and all of its conditions are
		/// satisfied by the player.
		/// </summary>
		bool IsAcceptableTerrirtory(TerritoryEntity territory)
		{
			var isLocked = !player.City.IsTerritoryUnlocked(territory.entityID);

			return	isLocked &&
					territory.conditions.SatisfyAll(player);
		}
	}
}
