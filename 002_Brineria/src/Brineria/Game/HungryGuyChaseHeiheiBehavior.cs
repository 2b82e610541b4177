/*
 * Plays a one-off scripted scene. The NPC is placed at the FLOW_HUNGRY_GUY scene marker and a tree
 * model is loaded there. The NPC that passes IsHeiHei is moved to the tree's SPAWN_HEIHEI child
 * while both characters play animations. Initialize locks behavior switching, positions the NPC,
 * starts the tree load and launches Flow as a cancelable promise. Flow emits OnFinish once the
 * animations start, waits for the store window, then restores the city camera, unlocks switching
 * and respawns both views. Deinitialize cancels Flow and destroys the tree.
 */
using System.Collections;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Entity;
using Brineria.Game.Waypoints;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Promises;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
    public class HungryGuyChaseHeiheiBehavior : AutonomousBehaviorDescription, IWillFinish
    {
        public string treeResourcePath = "BaseModels/Seacondary_characters/hungry_guy/palm_hei_hei";

        private GameObject spawnPoint;
        private ICancelablePromise flowProcess;
        protected Reference treeReference;
        private GameObject treeResource;
        private GameObject instantiatedTree;
        private RuntimeProfessional heihei;

        public Signal OnFinish { get; set; }

        public HungryGuyChaseHeiheiBehavior(RuntimeNpc runtimeNpc) : base(runtimeNpc)
        {
        }

        public override void Tick()
        {
        }

        public override void Initialize()
        {
            // Switching stays locked until the end of Flow, so the controller cannot replace this
            // behavior mid-scene.
            runtimeNpc.BehaviorController.LockBehaviorSwitching = true;

            // A scene object named FLOW_HUNGRY_GUY is required. Its pose is copied to the NPC and,
            // through the NPC, to the tree.
            spawnPoint = GameObject.Find("FLOW_HUNGRY_GUY");
            this.runtimeNpc.GameObject.transform.position = spawnPoint.transform.position;
            this.runtimeNpc.GameObject.transform.rotation = spawnPoint.transform.rotation;
            treeReference = Reference.CreateEmpty();
            treeReference.Active = GameResources.RequireByUri(new AssetUri(treeResourcePath));

            heihei = NpcManager.Mono.GetProfessional(x => x.IsHeiHei());
            heihei.TrySpawnView();

            // The promise is kept so Deinitialize can stop the sequence part-way.
            flowProcess = Flow().AsCancelable();
        }

        IEnumerator Flow()
        {
            // Flow waits on the tree reference before its asset is read.
            yield return treeReference;

            treeResource = treeReference.AsGameObject();
            instantiatedTree = GameObject.Instantiate(treeResource);
            instantiatedTree.transform.position = runtimeNpc.GameObject.transform.position;
            instantiatedTree.transform.rotation = runtimeNpc.GameObject.transform.rotation;

            heihei.ApplyFakeFlow();
            // The tree prefab must contain a transform named SPAWN_HEIHEI, which fixes where the
            // second NPC stands.
            var heiheiSpawn = instantiatedTree.transform.FindByMatch(x => x.name == "SPAWN_HEIHEI");
            heihei.GameObject.transform.position = heiheiSpawn.position;
            heihei.GameObject.transform.rotation = heiheiSpawn.rotation;
            // Neither animation promise is awaited, so OnFinish is emitted as soon as both
            // animations start.
            heihei.animationPlayer.Play(new MecanimPlaybackParams(){actionType = "look_around"}).AsPromise();

            IPromise playAnimation = runtimeNpc.animationPlayer.Play(new MecanimPlaybackParams()
                                                                              {
                                                                                  actionType = "catch_hei_hei"
                                                                              }).AsPromise();
            
            runtimeNpc.peopleView.Follow(true);

            OnFinish.Emit();
            // The loop polls once per frame until the store window is visible; the camera and
            // views are restored only after that.
            while (!WindowService.StoreUI.Visible)
            {
                yield return null;
            }
            CameraControl.Mono.ApplyPreset(GameService.ActivePlayer.City.Camera, true);
            // Half a second after the city camera preset is applied, following stops and both
            // NPCs' views are despawned and silently respawned.
            yield return new WaitForSeconds(0.5f);

            runtimeNpc.peopleView.Follow(false);
            runtimeNpc.BehaviorController.LockBehaviorSwitching = false;
            runtimeNpc.TryDespawnView();
            runtimeNpc.TrySilentSpawnView();
            heihei.TryDespawnView();
            heihei.TrySilentSpawnView();
            runtimeNpc.animationPlayer.Play(new MecanimPlaybackParams() { actionType = "idle" }).AsPromise();
        }

        public override void Deinitialize()
        {
            // Cancelling skips whatever steps of Flow have not run yet.
            flowProcess.TryCancel();
            runtimeNpc.peopleView.Follow(false);
            GameObject.Destroy(instantiatedTree);

            treeReference.Active = null;
        }

        /// <summary>
        /// Focus is taken over, and ProcessFocus makes the view follow this NPC.
        /// </summary>
        public override bool FocusOverriden()
        {
            return true;
        }

        public override void ProcessFocus()
        {
            runtimeNpc.peopleView.Follow(true);
        }

        public override bool AutomationAvailable()
        {
            return true;
        }
    }
}
