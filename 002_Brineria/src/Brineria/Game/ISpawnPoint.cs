/*
 * A spawn point in the scene with a settable global key; it holds one RuntimeNpc, which can be
 * assigned, unassigned or cleared.
 */
using Brineria.Game.AI.Runtime;
using UnityEngine;

namespace Brineria.Game
{
	public interface ISpawnPoint
	{
		int GlobalKey { get; set; }
		SpawnPointEntity SpawnPointEntity { get; }
		GameObject GameObject { get; }
		RuntimeNpc RuntimeNpc { get; }
		void AssignCreature(RuntimeNpc runtimeNpc);
		void UnAssignCreature(RuntimeNpc runtimeNpc);
		void Clear();
	}
}
