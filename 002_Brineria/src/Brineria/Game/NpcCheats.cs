/*
 * Debug helpers for NPCs. SpawnProf reuses the active player's staff member with that ID and
 * creates one only when none exists, then has NpcCityManager spawn it near a building.
 * SpawnAllProfs does this for every professional's award item ID. The other four cheats only log a
 * warning naming themselves.
 */
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
	public static class NpcCheats
	{
		public static void SpawnProf(int professionalID)
		{
			var staff = GameService.ActivePlayer.Staff;
			var prof = staff.GetProf(professionalID) ?? staff.CreateProf(professionalID);
			Services.Get<NpcCityManager>().SpawnProfessionalNearBuilding(prof);
		}

		public static void SpawnAllProfs()
		{
			foreach (var professional in GameData.GetProfessionals())
				SpawnProf(professional.Award.Item.ID);
		}

		public static void SpawnAllActionNpcs(float chance)
		{
			Unsupported("SpawnAllActionNpcs");
		}

		public static void ClearCustomActionNpcs()
		{
			Unsupported("ClearCustomActionNpcs");
		}

		public static void RemovePedestrianItems()
		{
			Unsupported("RemovePedestrianItems");
		}

		public static void GivePedestriansItems(float chance)
		{
			Unsupported("GivePedestriansItems");
		}

		static void Unsupported(string cheat)
		{
			Debug.LogWarning("NpcCheats: " + cheat + " has no effect in this build");
		}
	}
}
