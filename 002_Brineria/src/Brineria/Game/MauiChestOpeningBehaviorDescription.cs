/*
 * Autonomous state that can place a chest decor beside the NPC and restores the NPC's default look
 * and pose when it ends. Initialize replaces the base version, so speeds, mood icon and
 * NavMeshAgent are not set up, and Tick ticks no behavior. The constructor reads the default
 * outfit and the shapeshift forms, and Initialize records the position, spawns the decor and
 * starts the cancelable process. Deinitialize cancels that process, respawns the view with the
 * default outfit and moves it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Config;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game
{
    public class MauiChestOpeningBehaviorDescription: AutonomousBehaviorDescription
    {
        readonly ExtraDecorData extraDecorData;
        protected ICancelablePromise process;
        protected OutfitEntity defaultOutfitEntity;
        protected NpcViewManager npcViewManager;
        private Vector3 _currentPosition;
        private Vector3 _currentEuler;
        private List<OutfitEntity> _forms;
        private RuntimeDecor runtimeDecor;
        private Vector3 localPosition;

        /// <summary>
        /// Passing no ExtraDecorData leaves the default value, which makes Initialize skip the
        /// chest.
        /// </summary>
        public MauiChestOpeningBehaviorDescription(RuntimeNpc runtimeNpc, ExtraDecorData extraDecorData = default(ExtraDecorData)) : base(runtimeNpc)
        {
            this.extraDecorData = extraDecorData;
            this.defaultOutfitEntity =  GameData.OutfitEntities.GetByID(runtimeNpc.creatureEntity.outfitEntityID);
            this.npcViewManager = BRARIMEX.ServiceLocation.Services.Get<NpcViewManager>();
            _currentEuler = defaultOutfitEntity.idleEuler;
            // Outfits tagged MAUI_SHAPESHIFT are collected once, at construction.
            _forms = GameData.OutfitEntities.Where(x => x.HasTag(GameTags.MAUI_SHAPESHIFT)).ToList();
            localPosition = new Vector3(-0.395f, -0.105f, 10.717f);
        }
        public override void Tick()
        {
        }

        public override void Initialize()
        {
            _currentPosition = runtimeNpc.GameObject.transform.position;
            if (!extraDecorData.Equals( default(ExtraDecorData)))
            {
                var decorEntity = GameData.Decors.GetByID(extraDecorData.decorId);
                var viewIndex = extraDecorData.state;
                // The decor is created in a callback once its set is found by name, so
                // runtimeDecor stays null until then.
                DecorSetParser.GetByName(decorEntity.set, set =>
                {
                    var stateEntity = decorEntity.states.GetByIndex(viewIndex);
                    runtimeDecor = RuntimeDecorPool.Get(stateEntity.views[0]);
                    runtimeDecor.GameObject.name = "chest";
                    // Parenting, setting localPosition and then unparenting places the chest at
                    // that offset in the NPC's local frame, and leaves it fixed in the world
                    // afterwards.
                    runtimeDecor.GameObject.transform.parent = runtimeNpc.GameObject.transform;
                    runtimeDecor.GameObject.transform.localPosition = localPosition;
                    runtimeDecor.GameObject.transform.parent = null;
                    runtimeDecor.GameObject.transform.eulerAngles = new Vector3(270, 0, 0);
                });
            }

            process = Shapeshift().AsCancelable();
        }

        public override void Deinitialize()
        {
            process.TryCancel();
            npcViewManager.DespawnView(runtimeNpc);
            runtimeNpc.npcViewSettings.ApplyOutfitBase(defaultOutfitEntity);
            npcViewManager.InitializeRuntimeNpc(runtimeNpc, runtimeNpc.npcViewSettings);
            if (runtimeNpc.HasView)
            {
                // The position comes from Initialize, while the rotation is the outfit's idleEuler
                // read in the constructor.
                runtimeNpc.GameObject.transform.position = _currentPosition;
                runtimeNpc.GameObject.transform.eulerAngles = _currentEuler;
            }
            runtimeNpc.navMeshAgent.enabled = false;

            runtimeDecor.TryRelease();
        }

        IEnumerator Shapeshift()
        {
            yield return null;
        }
    }
}
