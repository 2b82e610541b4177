/*
 * Quest objective that counts job reports of one JobAction, for one entity or for any. Instances
 * come only from the factories. Advance checks a JobAdvanceData in three steps: type, action, then
 * entity.
 */
using System;
using Brineria.Collections;
using Brineria.Data;
using Brineria.Game.Analytics;
using Brineria.Game.Jobs;

namespace Brineria.Game
{
    public sealed class JobObjective : AdvanceableBase
    {
        public int extra;

        private JobObjective(GameEntity entity, JobAction action)
        {
            Entity = entity;
            Action = action;
        }

        public JobAction Action { get; protected set; }

        public static JobObjective Start(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.Start);
        }

        public static JobObjective Complete(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.Complete);
        }

        public static JobObjective CompleteDay(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.CompleteDay);
        }

        public static JobObjective CompleteNight(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.CompleteNight);
        }

        public static JobObjective CompleteTrade(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.CompleteTrade);
        }

        public static JobObjective CompleteVisitTradeAtHome(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.CompleteVisitTradeAtHome);
        }

        public static JobObjective CompleteWorldDecor(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.CompleteWorldDecor);
        }

        public static JobObjective CompleteVillageTrade(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.CompleteVillageTrade);
        }

        public static JobObjective CompleteWorldTrade(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.CompleteWorldTrade);
        }

        public static JobObjective CollectItemFromTree(GameEntity entity)
        {
            return new JobObjective(entity, JobAction.CollectItemFromTree);
        }

        /// <summary>
        /// Returns the steps to add: 0 for another report type, another action or a different
        /// entity, and otherwise the report's Count.
        /// </summary>
        public override int Advance(IAdvanceData advanceData, Player player, int currentStep = 0)
        {
            var jobAdvanceData = advanceData as JobAdvanceData;
            if (jobAdvanceData == null)
            {
                return 0;
            }
            if (jobAdvanceData.Action != Action)
            {
                return 0;
            }

            // An entity ID of zero or less acts as a wildcard, while a positive ID requires the
            // report entity to be Equal to this one. An objective for entity ID 7 ignores a report
            // for ID 8, but takes both when its own ID is 0.
            if (Entity.ID > 0)
            {
                if (!jobAdvanceData.Entity.Equals(Entity))
                {
                    return 0;
                }
            }

            // The full Count is returned, so one report of three completions advances the task
            // three steps at once.
            return jobAdvanceData.Count;
        }
    }
}
