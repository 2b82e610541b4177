/*
 * A reward entry that is either guaranteed or granted with a percent probability, together with
 * factory helpers that build player or actor deliveries.
 */
namespace Brineria.Game.Jobs {
    using System;
    using UnityEngine;
    using Random = UnityEngine.Random;

    public class ProbableRewardItem {
        public bool strict;
        public GameEntityTransfer delivery;
        public float probability;

        public GameEntityCount Reward { get { return delivery.item; } }

        /// <summary>
        /// A probability of 100 or more counts as strict even when the flag is off.
        /// </summary>
        public bool IsStrict() { return strict || probability >= 100f; }

        public static bool DropSuccessful(ProbableRewardItem rewardItem) {
            if (rewardItem.IsStrict())
                return true;

            // The probability is a percent. A value of 25 becomes 0.25 and succeeds when
            // Random.value falls below it, about one time in four. A value of 0 never succeeds.
            float probabilityFactor = rewardItem.probability / 100;

            return Random.value < probabilityFactor;
        }

        /// <summary>
        /// The factories create strict rewards unless told otherwise.
        /// </summary>
        public static ProbableRewardItem Transfer(GameEntityTransfer entity, bool strict = true) { return new ProbableRewardItem { delivery = entity, strict = strict }; }
        public static ProbableRewardItem Player(GameEntity entity, int count, bool strict = true) { return new ProbableRewardItem { delivery = GameEntityTransfer.Player(entity, count), strict = strict }; }
        public static ProbableRewardItem Player(GameEntityCount rewardItem, bool strict = true) { return new ProbableRewardItem { delivery = GameEntityTransfer.Player(rewardItem), strict = strict }; }
        public static ProbableRewardItem Actor(GameEntity entity, int count, GameEntity actor, bool strict = true) { return new ProbableRewardItem { delivery = GameEntityTransfer.Actor(entity, count, actor), strict = strict }; }

        public override string ToString() {
            return string.Format("ProbableRewardItem {0} strict:{1} prob:{2}", delivery, (IsStrict()), probability);
        }
    }
}
