/*
 * Serializable holder for a contract's ID and its ordered missions. GetMission returns null when
 * the list is missing or the index is at or past its end.
 */
using System.Collections.Generic;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
	[System.Serializable]
	public class ContractEntity : IHaveID
	{
		[SerializeField]
		protected List<MissionEntity> missions;

		[SerializeField]
		protected int id = -1;

		public int ID
		{
			get => id;
			set => id = value;
		}

		public List<MissionEntity> Missions
		{
			get => missions;
			set => missions = value;
		}

		public MissionEntity GetMission(int index)
		{
			return missions != null && missions.Count > index ? missions[index] : null;
		}
	}
}
