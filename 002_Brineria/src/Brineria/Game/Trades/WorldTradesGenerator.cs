/*
 * Base for world trade generators. It fixes the target number of traders at 16 for every level.
 */
namespace Brineria.Game.Trades
{
    public abstract class WorldTradesGenerator : TradesGenerator
    {
        protected WorldTradesGenerator()
        {
        }

        public static int GetWorldTradesCount(int playerLevel)
        {
            const int MaxCount = 16;
            return MaxCount;
        }
    }
}
