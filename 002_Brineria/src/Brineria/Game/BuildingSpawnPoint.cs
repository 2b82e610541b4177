/*
 * Spawn point tied to a building's GameObject. Assigning an NPC parents its transform to that
 * object at the local origin and matches its horizontal rotation to the spawn point.
 */
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Promises;
using UnityEngine;

namespace Brineria.Game
{
    /// <summary>
    /// NPC extension of spawn points that are relative of building
    /// </summary>
    public class BuildingSpawnPoint: ISpawnPoint
    {
        public GameObject GameObject { get; private set; }
        public int GlobalKey { get; set; }
        public SpawnPointEntity SpawnPointEntity { get; private set; }
        public RuntimeNpc RuntimeNpc { get; private set; }

        public BuildingSpawnPoint(GameObject gameObject, SpawnPointEntity spawnPointEntity)
        {
            GameObject = gameObject;
            SpawnPointEntity = spawnPointEntity;
        }

        /// <summary>
        /// The NPC must already have a GameObject, because its transform is read directly.
        /// </summary>
        public void AssignCreature(RuntimeNpc runtimeNpc)
        {
            RuntimeNpc = runtimeNpc;
            var transform = runtimeNpc.GameObject.transform;
            transform.parent = GameObject.transform;
            transform.localPosition = Vector3.zero;
            // force show correct rotation
            transform.SetHorizontalEuler(GameObject.transform.eulerAngles).AsPromise();
        }

        /// <summary>
        /// Clears the slot whatever NPC is passed.
        /// </summary>
        public void UnAssignCreature(RuntimeNpc runtimeNpc)
        {
            RuntimeNpc = null;
        }

        /// <summary>
        /// Despawns the view of the currently assigned NPC, but leaves the reference set.
        /// </summary>
        public void Clear()
        {
            RuntimeNpc.TryDespawnView();
        }
    }
}
