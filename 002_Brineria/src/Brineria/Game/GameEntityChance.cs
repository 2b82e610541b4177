/*
 * Pairs an entity and a count with a drop chance, and converts them to a non-strict probable
 * reward delivered to the main player, using Chance as its probability.
 */
using Brineria.Game.Jobs;


namespace Brineria.Game
{
    public struct GameEntityChance : IHaveChance
    {
        public GameEntity entity;
        public int count;

        public float Chance { get; set; }

        public ProbableRewardItem ToProbableReward()
        {
            ProbableRewardItem item = new ProbableRewardItem();
            item.probability = Chance;
            item.delivery = GameEntityTransfer.Player(entity, count);
            item.strict = false;
            return item;
        }
    }
}
