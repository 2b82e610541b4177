/*
 * Spawn point placed in the scene that registers with SpawnPointManager while enabled. Assigning
 * an NPC that has a view either makes it the target of a bezier path animator on the same object
 * or parents it to the spawn point through ChildTo.
 */
using System.Collections.Generic;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using MonobehaviorExtensions;
using Promises;
using UnityEngine;

namespace Brineria.Game
{
    /// <summary>
    /// world spawn point is defined relative to world space. It can animate a creature
    /// </summary>
    public class WorldSpawnPoint: MonoBehaviour,ISpawnPoint
    {
        public int spawnID;
        public List<string> tags;
        protected static List<WorldSpawnPoint> mono;
        protected CameraPathBezierAnimator cameraPathBezier;
        public RuntimeNpc assignedNpc;
        /// <summary>
        /// Always -1, and assignments are ignored.
        /// </summary>
        public int GlobalKey { get { return -1; } set { } }
        public SpawnPointEntity SpawnPointEntity { get { return spawnPointEntity; } set { spawnPointEntity = value; } }
        public GameObject GameObject { get { return gameObject; } }
        public RuntimeNpc RuntimeNpc { get { return assignedNpc; } set { assignedNpc = value; } }

        public SpawnPointEntity spawnPointEntity;

        public void AssignCreature(RuntimeNpc runtimeNpc)
        {
            if (!runtimeNpc.HasView)
                return;
            if (cameraPathBezier != null)
            {
                cameraPathBezier.animationTarget = runtimeNpc.GameObject.transform;   
            }
            else
            {
                runtimeNpc.GameObject.ChildTo(gameObject, Vector3.zero, Vector3.zero);
            }

            assignedNpc = runtimeNpc;
        }

        public void UnAssignCreature(RuntimeNpc runtimeNpc)
        {
            // NPCs without a view are ignored, as in AssignCreature. The NPC stays parented to
            // this object after it is unassigned.
            if (!runtimeNpc.HasView)
                return;
            if (cameraPathBezier != null)
            {
                cameraPathBezier.animationTarget = null;
            }
            
            assignedNpc = null;
        }

        void OnEnable()
        {
            // The animator is looked up only here, so one added later is found only after the
            // object is enabled again.
            cameraPathBezier = GetComponent<CameraPathBezierAnimator>();
            SpawnPointManager.Mono.Register(this);
        }

        void OnDisable()
        {
            SpawnPointManager.Mono.Unregister(this);
        }

        public void Clear()
        {
            RuntimeNpc.TryDespawnView();
            // Object.Destroy is deferred to the end of the frame, so childCount stays the same and
            // the index loop reaches every child.
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
