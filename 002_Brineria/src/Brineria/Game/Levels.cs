/*
 * Holds per-level configuration in a list where the entry for level L sits at index L-1, so
 * MaxLevel is one past the last configured level.
 */
using Brineria.Game.Entity;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class Levels
    {
        protected DynamicArray<ProfLevelEntity> levelConfig;

        public Levels()
        {
        }

        public int MaxLevel
        {
            get { return levelConfig != null ? levelConfig.size + 1 : 1; }
        }

        /// <summary>
        /// Grows the list to at least level entries. For example, SetLevelXP(3, c) on an empty list
        /// gives size 3 and MaxLevel 4, with c at index 2.
        /// </summary>
        public void SetLevelXP(int level, ProfLevelEntity requireXP)
        {
            if (levelConfig == null)
            {
                levelConfig = new DynamicArray<ProfLevelEntity>(level);
            }
            else
            {
                levelConfig.EnsureCapacity(level);
            }

            if(levelConfig.size < level)
            {
                levelConfig.size = level;
            }

            levelConfig.array[level - 1] = requireXP;
        }

        public int GetNextLevelOffsetXP(int level)
        {
            ProfLevelEntity iter = GetConfig(level);
            if (iter == null)
                return 0;

            return iter.xp;
        }

        /// <summary>
        /// Returns null below 1 or at MaxLevel and above. This also covers an unset list, since
        /// MaxLevel is then 1.
        /// </summary>
        public ProfLevelEntity GetConfig(int level)
        {
            if (level < 1)
                return null;

            if (level >= MaxLevel)
                return null;

            return levelConfig.array[level-1]; 
        }

        public DynamicArray<GameEntityTransfer> GetRewards(int level)
        {
            ProfLevelEntity levelConfig = GetConfig(level);
            if (levelConfig == null)
                return new DynamicArray<GameEntityTransfer>();

            return levelConfig.rewards;
        }
    }
}
