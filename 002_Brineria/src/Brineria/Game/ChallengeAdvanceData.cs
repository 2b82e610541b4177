/*
 * Report raised when a challenge is completed or its reward is collected; challenge objectives
 * match it by action and by Entity.ID.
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
    public class ChallengeAdvanceData : IAdvanceData
    {
        /// <summary>
        /// The constructor is private, so reports come only from Complete and CollectReward. The
        /// challenge number passes into the Entity as GameEntity(0, type), and Type is left at its
        /// default.
        /// </summary>
        private ChallengeAdvanceData(int type, ChallengeAction challengeAction)
        {
            Entity = new GameEntity(0, type);
            Action = challengeAction;
        }

        public GameEntity Entity { get; private set; }
        public ChallengeType Type { get; set; }
        public ChallengeAction Action { get; set; }

        public static ChallengeAdvanceData Complete(int type)
        {
            return new ChallengeAdvanceData(type, ChallengeAction.Complete);
        }

        public static ChallengeAdvanceData CollectReward(int type)
        {
            return new ChallengeAdvanceData(type, ChallengeAction.CollectReward);
        }
    }
}
