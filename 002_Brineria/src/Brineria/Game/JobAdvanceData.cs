/*
 * Report of a job event, carrying the action, the entity it concerns and how many times it
 * happened. Every factory fixes one JobAction and defaults the count to 1.
 */
using System;
using Fabric;
using Brineria.Analytics;
using Brineria.Collections;
using Brineria.Data;
using Brineria.Game.Analytics;
using Brineria.Game.Jobs;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brineria.Game
{
    public class JobAdvanceData : IAdvanceData
    {
        /// <summary>
        /// The constructor is public, so a report can also be built for any action outside the
        /// factories.
        /// </summary>
        public JobAdvanceData(GameEntity entity, int count, JobAction action)
        {
            Entity = entity;
            Count = count;
            Action = action;
        }

        /// <summary>
        /// Count is what a matching JobObjective adds to its progress. For example,
        /// Complete(entity, 3) moves a Complete objective for that entity by 3 steps. Count stays
        /// settable after construction.
        /// </summary>
        public int Count { get; set; }
        public GameEntity Entity { get; protected set; }
        public JobAction Action { get; set; }

        /// <summary>
        /// The factories return the IAdvanceData interface, so callers that need Count or Action
        /// must cast back to JobAdvanceData.
        /// </summary>
        public static IAdvanceData Start(GameEntity entity, int count = 1)
        {
            return new JobAdvanceData(entity, count, JobAction.Start);
        }

        public static IAdvanceData Complete(GameEntity entity, int count = 1)
        {
            return new JobAdvanceData(entity, count, JobAction.Complete);
        }

        public static IAdvanceData CompleteDay(GameEntity entity, int count = 1)
        {
            return new JobAdvanceData(entity, count, JobAction.CompleteDay);
        }

        public static IAdvanceData CompleteNight(GameEntity entity, int count = 1)
        {
            return new JobAdvanceData(entity, count, JobAction.CompleteNight);
        }

        public static IAdvanceData CompleteTrade(GameEntity entity, int count = 1)
        {
            return new JobAdvanceData(entity, count, JobAction.CompleteTrade);
        }

        public static IAdvanceData CompleteVisitTradeAtHome(GameEntity gameEntity, int count = 1)
        {
            return new JobAdvanceData(gameEntity, count, JobAction.CompleteVisitTradeAtHome);
        }

        public static IAdvanceData CompleteWorldDecor(GameEntity entity, int count = 1)
        {
            return new JobAdvanceData(entity, count, JobAction.CompleteWorldDecor);
        }

        public static IAdvanceData CompleteVillageTrade(GameEntity entity, int count = 1)
        {
            return new JobAdvanceData(entity, count, JobAction.CompleteVillageTrade);
        }

        public static IAdvanceData CompleteWorldTrade(GameEntity entity, int count = 1)
        {
            return new JobAdvanceData(entity, count, JobAction.CompleteWorldTrade);
        }

        public static IAdvanceData CollectItemFromTree(GameEntity entity, int count = 1)
        {
            return new JobAdvanceData(entity, count, JobAction.CollectItemFromTree);
        }

        public override string ToString()
        {
            // Prints a fixed InventoryAdvanceData label followed by the action and the entity.
            return string.Format("InventoryAdvanceData {0} : {1}", Action, Entity);
        }
    }
}
