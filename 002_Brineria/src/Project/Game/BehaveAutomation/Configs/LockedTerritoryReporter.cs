/*
 * Reports territory-veil buildings that stand on unlocked territory. Initialize creates the list
 * once, Prepare scans the active city and appends each matching building, and Success and
 * GetReport read that list, so Initialize must run before Prepare.
 */
using System;
using System.IO;
using Brineria;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using Object = System.Object;

namespace Project.Game.BehaveAutomation.Configs
{
	using PlayerBuilding = Brineria.Game.PlayerBuilding;

	public class LockedTerritoryReporter : IAutomationReporter, IInizializable
	{
		protected DynamicArray<PlayerBuilding> buildingsOnLockedTerritory;

		public LockedTerritoryReporter()
		{
		}

		public bool Initialized { get; private set; }

		/// <summary>
		/// Passes when Prepare found no matching building, or when no list exists yet.
		/// </summary>
		public bool Success
		{
			get { return buildingsOnLockedTerritory.IsNullOrEmpty(); }
		}

		public string ReportName
		{
			get { return "JUNGLE_TREES_ON_LOCKED_TERRITORY"; }
		}
		
		public void Initialize()
		{
			if (Initialized)
			{
				return;
			}

			buildingsOnLockedTerritory = new DynamicArray<PlayerBuilding>();

			Initialized = true;
		}

		public void Prepare()
		{
			PlayerCity playerCity = GameService.ActivePlayer.City;

			// Only buildings tagged TERRITORY_VEIL are checked, and one that sits on unlocked
			// territory is recorded; repeated Prepare calls append again without clearing.
			var buildings = playerCity.Entity.GetBuildings(x => x.GetBuilding().HasTag(GameTags.TERRITORY_VEIL));
			foreach (var playerBuilding in buildings)
			{
				bool unlocked = playerCity.Map.IsTerritoryUnlocked(playerBuilding);

				//Building is on top of unlocked territory and has TERRITORY_VEIL tag => FAIL
				if (unlocked)
				{
					buildingsOnLockedTerritory.Add(playerBuilding);
				}
			}
		}

		/// <summary>
		/// One FAIL line per recorded building; an empty list yields an empty string.
		/// </summary>
		public string GetReport()
		{
			var sb = StringBuilderPool.Lazy.Get();

			foreach (PlayerBuilding buildingsOnUnlockedTerritory in buildingsOnLockedTerritory)
			{
				sb.AppendLine($"FAIL: Territory veil building on unlocked territory {buildingsOnUnlockedTerritory.GetBuilding().Name}");
			}

			var text = sb.ToString();
			StringBuilderPool.Lazy.Return(sb);

			return text;
		}

		/// <summary>
		/// Writes the report as a .txt next to the given path; any exception during the write
		/// becomes a false result.
		/// </summary>
		public bool WriteToFile(string path)
		{
			try
			{
				File.WriteAllText(path + ".txt", GetReport());
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
