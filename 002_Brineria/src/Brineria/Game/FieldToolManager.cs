/*
 * Starts and ends the plant and harvest field-tool sessions, which run on top of DragToolManager.
 * PlantItem and HarvestItem first call Activate, which subscribes to player level-up and enqueues
 * a priority -999 placeholder in the window queue. They then prepare a reusable flow and give it
 * to the drag manager as its listener, but only if the drag manager gets focus. Complete, called
 * from the flows, clears IsActive, marks the drag manager, notifies TaskService, completes the
 * queue entry and disposes the level-up subscription. ForceComplete first stops and blurs the
 * drag, and a level-up triggers it. The static helpers check building, contract, job and player
 * data.
 */
using BRARIMEX;
using Brineria.Game.UI;
using Brineria.ResourceSystem;
using Promises;
using UnityEngine;
using System;
using System.Collections.Generic;
using BRARIMEX.Extensions;
using Brineria.Game.Jobs;
using CityBuilder.Buildings.Data;
using Brineria.Collections;
using Brineria;
using BRARIMEX.Utility;
using BRARIMEX.Collections;
using Brineria.MVCS;
using Brineria.UI;

namespace Brineria.Game {
    public class FieldToolManager {

        #region Properties

        public ContextWindow ConstructionTools {
            get {
                return ContextWindow.Mono;
            }
        }

        public bool IsActive {
            get;
            protected set;
        }

        #endregion

        #region Manager

        protected static FieldToolManager mono = null;
        public static FieldToolManager Mono {
            get {
                return
                    mono ?? (mono = new FieldToolManager());
            }
        }

        #endregion

        #region LifeCycle

        /// <summary>
        /// Each flow is created on first use and reused later; Initialize resets its per-drag
        /// state.
        /// </summary>
        PlantItemFlow plantFlow;
        HarvestFlow harvestFlow;

        public bool PlantItem(GameEntity view, GameEntity item, PlayerBuilding building = null) {
            if (!Activate()) return false;

            InitPlantFlow(item, building);
            return StartDragTool(view, plantFlow);
        }
        private void InitPlantFlow(GameEntity item, PlayerBuilding building) {
            if (plantFlow == null) plantFlow = new PlantItemFlow(this);

            // building may be null, which is PlantItem's default.
            plantFlow.relatedBuilding = building;
            plantFlow.activeEntity = item;
            plantFlow.Initialize();
        }

        public bool HarvestItem(GameEntity view, GameEntity item) {
            if (!Activate()) return false;

            InitHarvestFlow(item);
            return StartDragTool(view, harvestFlow);
        }
        private void InitHarvestFlow(GameEntity item) {
            if (harvestFlow == null) harvestFlow = new HarvestFlow(this);

            harvestFlow.activeEntity = item;
            harvestFlow.Initialize();
        }

        bool StartDragTool(GameEntity view, IToolListener toolListener) {
            var manager = DragToolManager.Mono;

            // The camera is locked at the start of the drag; the flows unlock it as they finish.
            manager.FreeCamera = false;
            manager.Focus(true);

            // Focus(true) may not grant focus. When it does not, the activation is rolled back by
            // completing the queue entry and disposing the level-up listener, without the
            // TaskService call or the wasActiveLastFrame flag that Complete sets.
            bool isFocus = manager.IsFocused;
            if (isFocus)
                manager.StartDrag(view, toolListener);
            else {
                IsActive = false;
                gameQueueObject.Complete();
                levelupListener.Dispose();
            }

            return isFocus;
        }

        /// <summary>
        /// Uses gameQueueObject and levelupListener without null checks, so Activate must have run
        /// first.
        /// </summary>
        internal void Complete() {
            var dragManager = DragToolManager.Mono;
            IsActive = false;
            dragManager.wasActiveLastFrame = true;
            TaskService.FieldToolAssist();
            gameQueueObject.Complete();
            levelupListener.Dispose();
        }

        internal void ForceComplete() {
            var dragManager = DragToolManager.Mono;
            // Order matters here: the drag is stopped and focus released before the session state
            // is cleared.
            dragManager.StopDrag();
            dragManager.Blur(true);
            Complete();
        }

        GameQueueObject gameQueueObject;
        EventActionRef levelupListener;

        /// <summary>
        /// If a session is already active, logs an error and stops any running drag, then carries
        /// on. It replaces gameQueueObject and levelupListener with new ones and returns true in
        /// every path.
        /// </summary>
        bool Activate() {
            if (IsActive) {
                Debug.LogError("field tool already activated");
                var dragManager = DragToolManager.Mono;
                if (dragManager.IsActive) {
                    Debug.Log("Another drag tool is active now! Force stop!");
                    dragManager.StopDrag();
                }
            }
            levelupListener = Context.Game.Tie(Player.LEVEL_UP, OnLevelUp);

            // The empty Func means this entry only holds a place in the window queue until
            // Complete or the rollback in StartDragTool finishes it.
            gameQueueObject = new GameQueueObject { Priority = -999, Context = this, Func = (a) => { } };
            WindowSystem.Mono.Queue.Enqueue(gameQueueObject);

            IsActive = true;
            return true;
        }

        /// <summary>
        /// A level-up during a drag ends the whole session at once.
        /// </summary>
        void OnLevelUp() {
            ForceComplete();
        }

        #endregion


        /// <summary>
        /// Used by FlowBase.FindCollisions as the raycast length.
        /// </summary>
        internal float maxDistance = 10000;

        /// <summary>
        /// True only when the building data exists, has contract jobs, has a contract, and is
        /// either an autocontract building or has a reproducible contract job.
        /// </summary>
        public static bool RequireHarversTool(PlayerBuilding playerBuilding) {
            var building = playerBuilding.Building;
            if (building == null)
                return false;
            if (!RequiereFieldTool(building))
                return false;

            if (!playerBuilding.HasContract())
                return false;

            if (building.IsAutocontractBuilding())
                return true;


            var jobEntity = playerBuilding.Contract.JobEntity;
            if (jobEntity != null && jobEntity.IsReproducible())
                return true;


            return false;
        }

        public static bool RequirePlantTool(PlayerBuilding playerBuilding) {
            if (!RequiereFieldTool(playerBuilding.Building))
                return false;

            return true;

        }

        public static bool RequirePlantTool(Brineria.Game.Jobs.JobEntity job) {
            return job != null;
        }

        static bool RequiereFieldTool(BuildingEntity building) {
            return building.HasContractJobs();
        }

        /// <summary>
        /// True only when the job is reproducible, an active player exists, the player cannot pay
        /// the full price, and the player-actor outcomes of their contracts hold fewer items of the
        /// first price entity than its count. For example, with a price of 5 and outcomes of 3 and
        /// 2, the total reaches 5 and the method returns false.
        /// </summary>
        public static bool AllowStartJobWithoutPaying(JobEntity job) {
            if (job == null)
                return false;

            if (!job.IsReproducible())
                return false;

            var activePlayer = GameService.ActivePlayer;
            if (activePlayer == null)
                return false;

            // A player who can afford the price takes the normal paying path.
            if (activePlayer.CanWithdraw(job.price))
                return false;

            // Only the first price entry is checked, and it is read without a bounds check.
            var price = job.price[0];

            // This is a pooled buffer, and it is returned on both exit paths.
            var nonPayedContractArray = DynamicArray<GameEntityTransfer>.Lazy.Get();


            int freeItems = 0;
            var jobContracts = activePlayer.Commerce.contracts;
            for (int i = 0; i < jobContracts.size; i++) {

                var contract = jobContracts.array[i];
                if (contract == null)
                    continue;


                // Cleared for each contract, so every contract's outcomes are read into an empty
                // buffer.
                nonPayedContractArray.Clear();
                contract.GetStrictOutcome(nonPayedContractArray);

                for (int j = 0; j < nonPayedContractArray.size; j++) {
                    var outcome = nonPayedContractArray.array[j];
                    if (!outcome.IsPlayerActor)
                        continue;

                    if (!outcome.item.entity.Equals(price.entity))
                        continue;

                    freeItems += outcome.item.count;

                    // Stops as soon as the expected free items cover the price, without scanning
                    // the remaining contracts.
                    if (freeItems >= price.count) {
                        DynamicArray<GameEntityTransfer>.Lazy.Return(ref nonPayedContractArray);
                        return false;
                    }
                }

            }
            DynamicArray<GameEntityTransfer>.Lazy.Return(ref nonPayedContractArray);
            return true;
        }
    }
}
