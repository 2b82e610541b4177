/*
 * Runs a one-time setup flow for an ocean trader NPC from flow settings. Initialize calls
 * CanInitialize, which resolves an optional spawn point and an optional dialog, and then starts
 * Flow as a cancelable process. Flow places and rotates the NPC and, if the Oceanfest intro has
 * not played, shows the dialog. When the dialog finishes, it emits the assist event for the
 * challenge tied to this professional. Focus is overridden so that an interaction event is raised
 * instead of the default focus handling.
 */
using System;
using System.Collections;
using Brineria.Game.AI.Runtime;
using Brineria.MVCS;
using Project.Game.UI.uGUI.Windows.HUD.Events;
using Promises;
using BRARIMEX;
using BRARIMEX.Serialization;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
    public class OceanTradeAppearBehavior : AutonomousBehaviorDescription, IHaveFlowEntity
    {
        /// <summary>
        /// Holds the running Flow started in Initialize.
        /// </summary>
        protected ICancelablePromise flowProcess;
        private Vector3 spawnPosition;
        
        private int dialogID;
        private DialogEntity dialogEntity;
        private RuntimeProfessional runtimeProfessional;

        public OceanTradeAppearBehavior(RuntimeNpc runtimeNpc) : base(runtimeNpc)
        {
            // Null when the NPC is not a professional.
            runtimeProfessional = runtimeNpc as RuntimeProfessional;
        }

        public Assets.Project.Game.Entity.FlowEntity FlowEntity { get; set; }

        public override void Tick()
        {
        }

        public override void Initialize()
        {
            // Flow is not started when a named spawn point cannot be found.
            if (!CanInitialize())
                return;
            flowProcess = Flow().AsCancelable();
        }

        protected bool CanInitialize()
        {
            //if you don't want to change transform
            var key = FlowEntity.keyValuePairs.String("SPAWN_POINT_NAME");
            // An empty SPAWN_POINT_NAME keeps spawnPosition at zero, and Flow leaves the NPC
            // where it is.
            if (!TextUtils.IsNullOrEmpty(key))
            {
                var spawn = GameObject.Find(key);
                if (spawn == null)
                {
                    Debug.LogError("Unable to find spawn point for ocean trader " + key);
                    return false;
                }

                spawnPosition = spawn.transform.position;
            }

            dialogID = FlowEntity.keyValuePairs.Int32("DIALOG_ID", 0);
            // A DIALOG_ID of 0, including a missing key, means no intro dialog.
            if (dialogID != 0)
                dialogEntity =  GameData.Dialogs.GetByID(dialogID);
           
            return true;
        }

        IEnumerator Flow()
        {
            // The key is read again here, so the stored spawnPosition is applied only when a spawn
            // name was given.
            if (!TextUtils.IsNullOrEmpty(FlowEntity.keyValuePairs.String("SPAWN_POINT_NAME")))
                runtimeNpc.GameObject.transform.position    = spawnPosition;
            var outfitEntity = GameData.OutfitEntities.GetByID(runtimeNpc.creatureEntity.outfitEntityID);
            // The facing comes from the creature's outfit entity's idleEuler and is applied
            // whether or not a spawn point was used.
            runtimeNpc.GameObject.transform.eulerAngles = outfitEntity.idleEuler;
          
            var playerChallenge = GameService.ActivePlayer.Challenges.Oceanfest;
            var oceanFestChallengeBehavior = playerChallenge.Behaviour as OceanFestChallengeBehavior;
            if(oceanFestChallengeBehavior != null && !oceanFestChallengeBehavior.IntroPlayed && dialogEntity != null){
                // The flag is set before the dialog opens, so the intro runs only once even if the
                // flow starts again.
                oceanFestChallengeBehavior.IntroPlayed = true;
                TaskService.ShowDialog(dialogEntity, () =>
                {
                    EventWidgetEvents.ASSIST_EVENT_WIDGET.Emit(ResolveChallangeType(runtimeProfessional));
                });
            }


            yield break;
        }

        /// <summary>
        /// Returns the type of the first active challenge whose assigned professional is this NPC's
        /// model. It falls back to OceanFest when there is no player, no active list or no match.
        /// </summary>
        ChallengeType ResolveChallangeType(RuntimeProfessional prof)
        {
            var player    = GameService.ActivePlayer;
            var challenges = player?.Challenges;
            var active    = challenges?.ActiveChallenges;

            if (active == null)
                return ChallengeType.OceanFest;

            for (int i = 0; i < active.Count; i++)
            {
                var pc = active[i];
                if (pc == null)
                    continue;

                var behaviour = pc.Behaviour;
                if(behaviour != null && behaviour.GetAssignedProf(false) == prof.model){

                    return pc.Type;
                }
            }

            return ChallengeType.OceanFest;
        }

        public override bool FocusOverriden()
        {
            return true;
        }

        public override void ProcessFocus()
        {
            var registeredNpc = FocusService.Mono.UI.Attachments.TryGet(FocusService.NpcKey);
            // Emits INTERACT only when this NPC is not already the focus registered under NpcKey.
            if (registeredNpc != runtimeNpc.Focuser){
                ProfEvent.INTERACT.Emit(runtimeProfessional.model.ProfId);
            }
        }

        public override void Deinitialize()
        {


        }
    }
}
