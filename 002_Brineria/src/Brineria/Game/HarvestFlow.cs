/*
 * Harvests completed building contracts that match the dragged job or item while the drag passes
 * over them. Initialize records whether the dragged entity is a job or an item and counts the
 * matching contracts in the player's city. Update then collects from each hit building whose
 * contract is complete and valid, plays a harvest effect and lowers the count. The flow
 * force-completes the tool when the count reaches zero or a building refuses collection.
 */
using System;
using Brineria.Game.UI;
using Brineria.Game.Waypoints;
using UnityEngine;
using Brineria.Game.Jobs;
using CityBuilder.Buildings.Data;
using Brineria.Game.Config;
using Brineria.Game.Plants;
using BRARIMEX.Extensions;
using BRARIMEX;
using Brineria.Collections;

namespace Brineria.Game {
    internal sealed class HarvestFlow : FlowBase {

        public GameEntity activeEntity;
        protected JobEntity activeJob;
        /// <summary>
        /// Harvests left before the flow finishes by itself; int.MaxValue means no limit.
        /// </summary>
        protected int maxJobsCount;
        protected ItemEntity activeItem;

        public HarvestFlow(FieldToolManager toolManager) : base(toolManager) {

        }

        public override void Update(Ray ray) {
            if (!FindCollisions(ray)) return;

            // The camera is unlocked after any harvest, and also after a force-complete, which
            // overrides the lock that ForceComplete set.
            if (HarvestFromBuildings()) {
                UnlockCamera();
            }
        }

        public void Initialize() {
            activeJob = null;
            activeItem = null;

            // Entity types other than Job and Item leave both fields null, so only contracts
            // without a job can match, and only when activeEntity is empty.
            switch ((ModelType)activeEntity.type) {
                case ModelType.Job:
                    activeJob = activeEntity.AsJob();
                    break;
                case ModelType.Item:
                    activeItem = activeEntity.AsItem();
                    break;
                default:
                    break;
            }

            maxJobsCount = 0;
            // Counts matching contracts whether or not they are complete yet.
            var buildingsSet = GameService.ActivePlayer.City.Entity.buildings.GetEnumerator();
            while (buildingsSet.MoveNext()) {
                var building = buildingsSet.Current.Value;
                if (building == null) continue;

                if (!building.HasContract()) continue;

                var contract = building.Contract;
                if (contract == null) continue;

                if (contract.JobEntity == null) continue;

                if (IsValidContract(contract))
                    maxJobsCount++;

            }

            // When no contract matched, the count is made effectively endless. Only a locked
            // building or the end of the drag can then stop the flow.
            if (maxJobsCount == 0) {
                maxJobsCount = int.MaxValue;
            }
        }

        bool HarvestFromBuildings() {
            bool harvestSucceed = false;
            bool buildingsInLockState = false;
            for (int i = 0; buildings != null && i < buildings.Count; i++) {
                var building = buildings[i];
                var playerBuilding = building.PlayerBuilding;
                if (!playerBuilding.Building.HasContractJobs())
                    continue;
                var contract = playerBuilding.Contract;
                if (contract == null || !contract.IsComplete())
                    continue;

                if (!IsValidContract(contract))
                    continue;

                // A refused collection stops the loop and ends the tool, even if earlier buildings
                // in this pass were harvested.
                if (!building.CollectMoney(false)) {
                    buildingsInLockState = true;
                    break;
                }
                building.LaunchEffect(EffectEventType.Harvest, building.BuildingObject.StaticToCenterPoint() + Vector3.up * 2f, 5);

                maxJobsCount--;
                harvestSucceed = true;
            }
            // For example, with maxJobsCount at 2 and two complete matching buildings under one
            // ray, both are harvested, the count reaches 0 and the tool force-completes.
            if (maxJobsCount <= 0 || buildingsInLockState) {
                ForceComplete();
                return true;
            }
            return harvestSucceed;
        }


        /// <summary>
        /// A contract with a job matches if it has the dragged job's ID. It also matches, outside
        /// the primary tutorial, if the dragged job is reproducible and the contract job is
        /// reproducible or has no price. Inside the primary tutorial, it matches if the current
        /// quest has a Complete objective for that job.
        /// </summary>
        private bool IsValidContract(PlayerContract contract) {
            if (contract == null)
                return false;

            bool isContractOk = false;

            if (contract.JobEntity != null) {
                if (activeJob != null) {
                    isContractOk |= activeJob.ID == contract.JobEntity.ID;

                    bool mainTutorial = GameService.ActivePlayer.Tutorial.IsPrimaryTutorial();
                    isContractOk |= !mainTutorial && activeJob.IsReproducible() && (contract.JobEntity.IsReproducible() || !(contract.JobEntity.price.Count > 0));

                    if (!isContractOk && mainTutorial) {
                        var task = IntentService.Task;
                        // The tutorial check applies only when IntentService has a current task.
                        if (task != null) {
                            var quest = task.QuestEntity;
                            for (int i = 0; !isContractOk && i < quest.Tasks.Count; i++) {
                                var taskEntity = quest.Tasks[i] as IQuestTaskEntity;
                                if (taskEntity == null)
                                    continue;
                                var jobObjective = taskEntity.Objective as JobObjective;
                                if (jobObjective == null)
                                    continue;

                                if (jobObjective.Action != JobAction.Complete)
                                    continue;

                                isContractOk |= jobObjective.Entity.Equals(contract.JobEntity);

                            }
                        }
                    }


                }


                // Otherwise a dragged item matches a contract whose job produces that item; the
                // reward is compared with activeEntity.
                if (!isContractOk && activeItem != null) {
                    var reward = contract.JobEntity.GetProductionItem();

                    isContractOk |= reward != null && reward.Reward.entity.Equals(activeEntity);
                }
            } else {
                // A contract without a job matches only when the dragged entity is empty.
                isContractOk = activeEntity.IsEmpty;
            }

            return isContractOk;
        }


    }
}
