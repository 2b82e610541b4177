/*
 * Applies a set of optional overrides to an NPC once, driven by the flow entity's key-value
 * settings. Initialize turns Flow into a promise, and Then exposes that promise so callers can
 * wait for the overrides to finish. The flow may change profession flags, rebuild the view with
 * another outfit while keeping its placement, disable clicks and navigation, move the NPC to a
 * named point, strip its items and play an animation.
 */
using System.Collections;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using UnityEngine;

using Object = UnityEngine.Object;

namespace Brineria.Game
{
    public class OverrideSpawnBehavior : AutonomousBehaviorDescription, IHaveFlowEntity, BRARIMEX.IThenable
    {
        /// <summary>
        /// Null until Initialize runs, so Then returns null before that.
        /// </summary>
        public IPromise flowProcess;

        public OverrideSpawnBehavior(RuntimeNpc runtimeNpc) : base(runtimeNpc)
        {
        }

        public Assets.Project.Game.Entity.FlowEntity FlowEntity { get; set; }

        public override void Initialize()
        {
            flowProcess = Flow().AsPromise();
        }

        public override void Tick()
        {
        }

        public override bool FocusOverriden()
        {
            return true;
        }

        public override void ProcessFocus()
        {
        }

        IEnumerator Flow()
        {
            //if you don't want to change transform
            var key = FlowEntity.keyValuePairs.Text("SPAWN_POINT_NAME");
            var animation = FlowEntity.keyValuePairs.Text("ANIMATION");
            var noNavMesh = FlowEntity.keyValuePairs.Bool("NAVMESH_OFF", false);

            var hasSpawnPoint = !TextUtils.IsNullOrEmpty(key);

            bool clickTransparent = FlowEntity.keyValuePairs.Bool("CLICK_TRANSPARENT", false);
            int outfitEntityOverride = FlowEntity.keyValuePairs.Int32("OUTFIT_OVERRIDE", 0);
            // These settings default to false or 0 when missing.
            bool setIntroduction = FlowEntity.keyValuePairs.Bool("SET_INTRODUCED", false);
            bool unequip = FlowEntity.keyValuePairs.Bool("UNEQUIP_ITEMS", false);
            var waitAnimation = FlowEntity.keyValuePairs.Bool("ANIMATION_WAIT", false);
            var asProf = runtimeNpc as RuntimeProfessional;
            if(setIntroduction && asProf != null)
            {
                asProf.model.Introduced = true;
            }

            PackValue blockSpawnPackValue;
            // Unlike the other flags, BlockSpawn changes only when the key is present and its
            // value reads as a bool. A missing key leaves the current value untouched.
            if(asProf != null && ((IPackReadOnly)FlowEntity.keyValuePairs).TryGetValue((PackKey)"SET_BLOCK_SPAWN", out blockSpawnPackValue))
            {
                bool setBlockSpawn = false;
                if(blockSpawnPackValue.AsBool(out setBlockSpawn))
                    asProf.model.BlockSpawn = setBlockSpawn;
            }
            
            // Placement is captured before any outfit swap, because the swap replaces the view
            // GameObject.
            var position = runtimeNpc.GameObject.transform.position;
            var rotation = runtimeNpc.GameObject.transform.rotation;
            
            if (outfitEntityOverride > 0)
            {
                var outfitEntity = GameData.OutfitEntities.GetByID(outfitEntityOverride);
                if (outfitEntity != null)
                {
                    // The old view is despawned before ApplyOutfitBase builds a new model, and the
                    // NPC is then initialized again against the same settings.
                    NpcViewManager.Mono.DespawnView(runtimeNpc);
                    runtimeNpc.npcViewSettings.ApplyOutfitBase(outfitEntity);

                    NpcViewManager.Mono.InitializeRuntimeNpc(runtimeNpc, runtimeNpc.npcViewSettings);

                    if (asProf != null)
                        asProf.model.overrideOutfitEntity = outfitEntityOverride;

                    runtimeNpc.GameObject.transform.position = position;
                    runtimeNpc.GameObject.transform.rotation = rotation;
                }
            }

            //block click
            if (clickTransparent)
            {
                // Only colliders on active objects are found, because the default
                // GetComponentsInChildren overload skips inactive children.
                var colliders = runtimeNpc.GameObject.GetComponentsInChildren<Collider>();
                foreach (var collider in colliders)
                {
                    collider.enabled = false;
                }
            }

            if (noNavMesh)
            {
                runtimeNpc.navMeshAgent.enabled = false;
            }

            if (hasSpawnPoint)
            {
                // This runs after the outfit swap, so a found spawn point overrides the restored
                // placement. A missing spawn object leaves the NPC where it is.
                var spawnPoint = GameObject.Find(key);
                if (spawnPoint != null)
                {
                    runtimeNpc.GameObject.transform.position = spawnPoint.transform.position;
                    runtimeNpc.GameObject.transform.eulerAngles = spawnPoint.transform.eulerAngles;
                }
            }

            //NPC REMOVE CLOTHES TO GET NAKED
            if(unequip)
                runtimeNpc.outfitter.RemoveAllItems();


            //play animation if needed
            if (!TextUtils.IsNullOrEmpty(animation))
            {
                var animationPromise = runtimeNpc.animationPlayer.Play(new MecanimPlaybackParams()
                {
                    actionType  = animation,
                    forceInstant = true
                }).AsPromise();

                // A positive ANIMATION_WAIT_TIME takes precedence over ANIMATION_WAIT. For
                // example, 1.5 waits 1.5 seconds whatever the clip length. With the default of -1
                // and ANIMATION_WAIT set, the flow waits for the animation promise.
                var delay = FlowEntity.keyValuePairs.Float("ANIMATION_WAIT_TIME", -1);
                if (delay > 0f)
                    yield return new WaitForSeconds(delay);
                else if (waitAnimation)
                    yield return animationPromise;
            }
        }


        /// <summary>
        /// Lets the behavior be awaited as a future that completes when Flow completes.
        /// </summary>
        public BRARIMEX.IFuture Then()
        {
            return flowProcess;
        }
    }
}
