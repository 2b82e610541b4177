/*
 * Provides the quest helpers used by the aim logic: a trade order that puts quest trades first,
 * and a lazy sequence of the job entities that active static quests ask the player to start or
 * complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using UnityEngine;

namespace Brineria.Game.BehaveAutomation
{
    public partial class SimpleBehaveAutomation
    {
        /// <summary>
        /// Compare gives -1 when only x is on a quest, 1 when only y is, and 0 otherwise, so
        /// sorting moves on-quest trades ahead and leaves the rest tied.
        /// </summary>
        protected class PlayerQuestTradeComparer : IComparer<Trades.PlayerTrade>
        {
            protected static PlayerQuestTradeComparer mono;

            public PlayerQuestTradeComparer()
            {
            }

            public static PlayerQuestTradeComparer Default { get { return mono ?? (mono = new PlayerQuestTradeComparer()); } }

            public int Compare(Trades.PlayerTrade x, Trades.PlayerTrade y)
            {
                if (x.OnQuest && !y.OnQuest)
                    return -1;

                if (!x.OnQuest && y.OnQuest)
                    return 1;

                return 0;
            }
        }

        /// <summary>
        /// A lazy iterator that reads the active quest list anew on every enumeration. It yields
        /// the job of each static quest's first JobObjective task when that task's action is Start
        /// or Complete. Quests whose objective entity is not a job are skipped.
        /// </summary>
        private IEnumerable<JobEntity> GetQuestJobEntities()
        {
            var questEntities = GameService.ActivePlayer.Quests.Active;
            for (int i = 0; i < questEntities.Count; i++)
            {
                var questEntity = questEntities[i];
                var staticQuestEntity = questEntity as StaticQuestEntity;
                if (staticQuestEntity == null)
                    continue;

                var jobTaskEntity = staticQuestEntity.LazyStaticQuestTasks.FirstOrDefault(x => x.Objective is JobObjective);
                if (jobTaskEntity == null)
                    continue;

                var jobObjective = jobTaskEntity.Objective as JobObjective;
                if (jobObjective == null)
                    continue;

                var jobEntity = jobObjective.Entity.AsJob();
                if (jobEntity == null)
                    continue;

                switch (jobObjective.Action)
                {
                    case JobAction.Start:
                    case JobAction.Complete:
                        break;
                    default:
                        continue;
                }

                yield return jobEntity;
            }
        }
    }
}
