/*
 * Shared helper for the finder flow. NewHireWorker starts a professional-hiring flow on the
 * building held by the opening flow service and records the hire click. GetNextToFind picks the
 * first collection item the player still lacks.
 */
using System;
using Brineria.Game.AI;
using Brineria.MVCS;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.UI {
    public class FinderWindow {
        #region singleton definition

        private static FinderWindow _mono;

        public FinderWindow() { }

        public static FinderWindow Mono {
            get { return _mono ?? (_mono = new FinderWindow()); }
        }

        #endregion

        #region  Model methods
        /// <summary>
        /// Records the hire click in game state first. It then assigns a new hiring flow unless the
        /// building's focus flow is already a hiring flow with interactions blocked. Always returns
        /// 0.
        /// </summary>
        public int NewHireWorker(ItemCollectionEntity workerCollection) 
        {
            var buildingEntity = Brineria.Game.AI.BuildingOpeningFlowService.Mono.playerBuildingEntity;
            var buildingObject = UIBuildingControl.ByEntity(buildingEntity).BuildingObject;

            GameStateService.Mono.Union.SetValue(GameStateProperties.HIRE_CLICKED, true, null);

            var hiringFlow = buildingObject.FlowFocusObject as FlowHiringProfessional;
            if (hiringFlow == null || !buildingObject.InteractionsBlocked)
            {
                var newFlow = new FlowHiringProfessional(buildingEntity);
                newFlow.AssignToBuilding(false);
            }

            return 0;
        }

        #endregion

        /// <summary>
        /// Walks the items in collection order and returns the first whose required count exceeds
        /// what the inventory holds, or null if all are met. Example: needs 3 and owns 2 returns
        /// that item.
        /// </summary>
        public ItemCount GetNextToFind(Player player, ItemCollectionEntity collection) 
        {
            PlayerInventory inv = player.Inventory;
            foreach (var item in collection.Items) {
                var entity = (GameEntity)item;
                var count = item.Count;
                var owned = inv.Count(entity);
                if (count > owned)
                    return item;
            }
            return null;
        }
    }
}
