/*
 * Quest objective that counts challenge completions or reward collections, either for one
 * challenge ID or for any.
 */
using System;
using Brineria.Collections;
using Brineria.Data;
using Brineria.Game.Analytics;
using Brineria.Game.Jobs;

namespace Brineria.Game
{
    public sealed class ChallengeObjective : AdvanceableBase
    {
        public int extra;

        private ChallengeObjective(int id, ChallengeAction action)
        {
            ID = id;
            Action = action;
        }

        public ChallengeAction Action { get; set; }
        public int ID { get; set; }

        public static ChallengeObjective Complete(int id)
        {
            return new ChallengeObjective(id, ChallengeAction.Complete);
        }

        public static ChallengeObjective CollectReward(int id)
        {
            return new ChallengeObjective(id, ChallengeAction.CollectReward);
        }


        /// <summary>
        /// Returns 1 only for a ChallengeAdvanceData with the same action and, when ID is positive,
        /// the same Entity.ID; an ID of zero or less accepts any challenge. Any other report gives
        /// 0, so each match moves the task exactly one step whatever the report contains.
        /// </summary>
        public override int Advance(IAdvanceData advanceData, Player player, int currentStep = 0)
        {
            var challengeAdvanceData = advanceData as ChallengeAdvanceData;
            if (challengeAdvanceData == null)
            {
                return 0;
            }

            if (ID > 0)
            {
                if (advanceData.Entity.ID != ID)
                {
                    return 0;
                }
            }

            if (challengeAdvanceData.Action != Action)
            {
                return 0;
            }

            return 1;
        }
    }
}
