/*
 * Quest objective that counts inventory events such as deposits, chests, sales, production and
 * storage upgrades. It also supports a HaveItem goal, measured against the player's current
 * holdings. Advance first requires an InventoryAdvanceData with the same action, then chooses how
 * to score it by action. Localize swaps in plain text for a money goal.
 */
using System;
using System.Linq;
using Fabric;
using Brineria.Analytics;
using Brineria.Collections;
using Brineria.Data;
using Brineria.Game;
using Brineria.Game.Analytics;
using Brineria.Game.Jobs;
using Brineria.Game.Xml;
using Brineria.ResourceSystem;
using BRARIMEX;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Brineria.Game
{
    public sealed class InventoryObjective : AdvanceableBase
    {
        public int extra;

        /// <summary>
        /// The constructor is public, unlike in the job and challenge objectives, so any action can
        /// be paired with an entity without going through a factory.
        /// </summary>
        public InventoryObjective(GameEntity entity, InventoryAction action)
        {
            Entity = entity;
            Action = action;
        }

        public InventoryAction Action { get; protected set; }

        public static InventoryObjective DepositItem(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.DepositItem);
        }

        public static InventoryObjective WithdrawItem(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.WithdrawItem);
        }

        public static InventoryObjective DepositRecipe(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.DepositRecipe);
        }

        /// <summary>
        /// SaleItem maps to the SaleEntity action.
        /// </summary>
        public static InventoryObjective SaleItem(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.SaleEntity);
        }

        public static InventoryObjective LaunchChest(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.LaunchChest);
        }

        public static InventoryObjective OpenChest(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.OpenChest);
        }

        public static InventoryObjective OpenMauiChest(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.OpenMauiChest);
        }

        public static InventoryObjective CollectChestReward(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.CollectChestReward);
        }

        public static InventoryObjective ExchangeCollection(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.ExchangeCollection);
        }

        public static InventoryObjective CollectWorldTradeItem(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.CollectWorldTradeItem);
        }

        public static InventoryObjective ProduceCrop(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.ProduceCrop);
        }

        public static InventoryObjective ProduceItem(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.ProduceItem);
        }

        public static InventoryObjective UpgradeStorage(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.UpgradeStorage);
        }

        public static InventoryObjective HaveItem(GameEntity entity)
        {
            return new InventoryObjective(entity, InventoryAction.HaveItem);
        }


        /// <summary>
        /// Returns the number of steps to add; a report of another type or another action gives 0.
        /// </summary>
        public override int Advance(IAdvanceData advanceData, Player player, int currentStep = 0)
        {
            var inventoryAdvanceData = advanceData as InventoryAdvanceData;
            if (inventoryAdvanceData == null)
            {
                return 0;
            }
            if (inventoryAdvanceData.Action != Action)
            {
                return 0;
            }
            switch (Action)
            {
                case InventoryAction.UpgradeStorage:
                    // A storage upgrade counts one step only when the IDs match exactly, so an
                    // objective entity with ID 0 matches only reports whose entity ID is also 0.
                    return Entity.ID == advanceData.Entity.ID ? 1 : 0;
                case InventoryAction.HaveItem:
                    // HaveItem measures holdings rather than the report. With currentStep 3 and
                    // five items held it returns 2; with two held it returns -1, so the result can
                    // be negative.
                    return player.Inventory.Count(Entity) - currentStep;
            }

            // For the other actions, a positive entity ID demands an equal report entity, while an
            // ID of zero or less accepts any entity. The report's Count then becomes the step
            // gain, e.g. 4 for depositing four matching items.
            if (Entity.ID > 0)
            {
                if (!inventoryAdvanceData.Entity.Equals(Entity))
                {
                    return 0;
                }
            }
            return inventoryAdvanceData.Count;
        }

        public override string Localize()
        {
            switch (Action)
            {
                case InventoryAction.HaveItem:
                    // A money HaveItem goal skips the base class's special key and uses the
                    // objective's own localization.
                    if (Entity == GameEntity.Money)
                    {
                        return EntityExtensions.Localize(this);
                    }
                    break;
            }
            return base.Localize();
        }
    }
}
