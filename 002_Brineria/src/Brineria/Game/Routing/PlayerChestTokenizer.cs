/*
 * Describes a player chest as route tokens: its id and item name; free chest slots, speed-up price
 * and remaining seconds for chests that do not open instantly; the formatted reward; coin and
 * money amounts from reward entries meant for the player; and the challenge type when one is
 * found. A chest with no entity writes nothing at all.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;
using Brineria.Game.Trades;

namespace Brineria.Game.Routing
{
    public class PlayerChestTokenizer : Tokenizer<PlayerChest>
    {
        public PlayerChestTokenizer():base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerChest value, IRouteValues tokens)
        {
            ChestEntity entity = value.ChestEntity;
            if(entity == null)
            {
                return;
            }
            tokens[GameTokens.CHEST_ID] = new PackValue(entity.ID);
            tokens[GameTokens.CHEST_NAME] = new PackValue(entity.Item.Name);
            if (!value.ChestEntity.IsInstantly)
            {
                tokens[GameTokens.CHEST_FREE_SLOTS] = new PackValue(value.Player.Inventory
                    .GetStorage(value)
                    .Capacity - value.Player.Chests.chests.size);
                if (value.OpenTimer != null && value.OpenTimer.Data.HasForceExpiration)
                {
                    // The remaining seconds are truncated toward zero, so a complete time 90.7 s
                    // away gives 90, and that value then sets the speed-up price.
                    int secondsLeft = (int)(value.OpenTimer.Data.CompleteTime - GameTime.UnixTime()).TotalSeconds;
                    int speedUpPrice = GameBalance.Mono.GetTimeCoinsPrice(secondsLeft);
                    tokens[GameTokens.CHEST_SPEEDUP_PRICE] = new PackValue(speedUpPrice);
                    tokens[GameTokens.CHEST_TIME] = new PackValue(secondsLeft);
                } 
            }
            tokens[GameTokens.REWARD] = new PackValue(GameTokenFormat.Full.FormatReward(value));

            // Only transfers to the player actor count, and if several entries carry coins or
            // money, the last one wins because each write replaces the key.
            for (int i = 0; i < value.Reward.size; i++)
			{
                GameEntityTransfer item = value.Reward.array[i];
                if(!item.IsPlayerActor)
                {
                    continue;
                }
                GameEntityCount rewardItem = item.item;
			    if(rewardItem.entity == GameEntity.Coins)
                {
                    tokens[GameTokens.CHEST_REWARD_HC] = new PackValue(rewardItem.count);
                }
                else if (rewardItem.entity == GameEntity.Money)
                {
                    tokens[GameTokens.CHEST_REWARD_SC] = new PackValue(rewardItem.count);
                }
            }

            ChallengeType challengeType;
            // The challenge type key is written only when ChallengeTools reports a match through
            // its out parameter.
            if (ChallengeTools.Mono.GetChallengeType(value, out challengeType))
            {
                tokens[GameTokens.CHALLENGE_TYPE] = new PackValue(GameTokens.GetChallengeType(challengeType));
            }
        }
    }
}
