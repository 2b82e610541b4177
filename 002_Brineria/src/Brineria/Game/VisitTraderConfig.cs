using Brineria.Game.Trades;
using Brineria.Game.Xml;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	/// <summary>
	/// The trades visiting traders offer. Difficulty 0 is easy, 1 normal, 2 hard.
	/// </summary>
	public class VisitTraderConfig
	{
		public DynamicArray<GameEntityChance> expansionsRewardChance;
		public DynamicArray<GameEntityChance> toolsRewardChance;
		public DynamicArray<GameEntityChance> startPatternsChance;
		public DynamicArray<VisitTradeRewardConfig> rewards;
		public DynamicArray<VisitTradeLevelConfig> levelConfigs;
		public DynamicArray<VisitTradeConfig> trades;

		/// <summary>
		/// The config of this difficulty for the highest level not above the given one; the lowest
		/// level's config when every one is above; null when the difficulty has none.
		/// </summary>
		public VisitTradeLevelConfig GetLevelConfig(int difficulty, int level)
		{
			VisitTradeLevelConfig best = null;
			VisitTradeLevelConfig lowest = null;
			if (levelConfigs == null) return null;
			for (int i = 0; i < levelConfigs.size; i++)
			{
				var config = levelConfigs.array[i];
				if (config == null || config.difficulty != difficulty) continue;
				if (lowest == null || config.level < lowest.level) lowest = config;
				if (config.level <= level && (best == null || config.level > best.level)) best = config;
			}
			return best ?? lowest;
		}

		public static int PlayerTypeToDifficulty(PlayerTradeType type)
		{
			switch (type)
			{
				case PlayerTradeType.Fast:
					return 0;
				case PlayerTradeType.Hard:
				case PlayerTradeType.Motivated:
					return 2;
				default:
					return 1;
			}
		}

		public static PlayerTradeType DifficultyToPlayerType(int difficulty)
		{
			switch (difficulty)
			{
				case 0:
					return PlayerTradeType.Fast;
				case 2:
					return PlayerTradeType.Hard;
				default:
					return PlayerTradeType.Normal;
			}
		}
	}
}
