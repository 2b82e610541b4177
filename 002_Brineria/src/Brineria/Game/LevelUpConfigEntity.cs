/*
 * Configuration record listing the probable rewards for a given level, keyed by ID through
 * IHaveID.
 */
using Brineria.Data;
using Brineria.Game.Jobs;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    /// <summary>
    /// Награды за удержание уровня 30 дней.
    /// </summary>
    public class LevelUpConfigEntity : IHaveID
    {
        public int level;
        public DynamicArray<ProbableRewardItem> reward;
        #region Implementation of IHaveID
        public int ID { get; set; }
        #endregion
    }
}
