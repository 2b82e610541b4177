/*
 * Collects the pet entities in a deal's visible rewards into a caller buffer, adding each pet once
 * and reporting whether any was found.
 */
using BRARIMEX.Collections;

namespace Brineria.Game {
    public static class HaveVisibleRewardExtensions {
        public static bool GetVisiblePetRewards(this IHaveVisibleReward deal,
            DynamicArray<PetEntity> buffer) {
            // A null deal or reward list returns false and leaves the buffer untouched.
            if (deal == null) { return false; }

            var rewards = deal.VisibleReward;
            if (rewards == null) { return false; }

            bool result = false;
            for (int i = 0; i < rewards.Count; i++) {
                GameEntityCount rewardElement = rewards[i];
                GameEntity entity = rewardElement.entity;

                var petEntity = entity.AsPet();
                if (petEntity == null) {
                    continue;
                }


                result = true;
                // Result turns true for any pet found, even one already in the buffer.
                buffer.AddUniqueObject(petEntity);
            }
            return result;
        }
    }
}
