/*
 * A quest definition that a table stores under an int key, holding display data, tasks, probable
 * rewards and conditions; Satisfy tests a player against it, and CreatePlayerQuest builds that
 * player's QuestData.
 */
using System.Collections;
using System.Collections.Generic;
using Brineria.Data;
using Brineria.Game.Jobs;
using Brineria.ResourceSystem;

namespace Brineria.Game
{
	public interface IQuestEntity : ITableEntity<int>, IHaveTags, IHaveID
	{
		int ID { get; }
		string Name { get; }
		string Description { get; }
		AssetUri IconPath { get; }
		int OrderID { get; }
		bool IsDynamic { get; }
		IQuestLine QuestLine { get; set; }
		QuestAssist Assist { get; set; }
		IList Tasks { get; }
		List<ProbableRewardItem> Reward { get; }
		List<IGameConditionEntity> Conditions { get; }
		bool Satisfy(Player player);
		QuestData CreatePlayerQuest(Player player);
		QuestAssist DefaultQuestAssist();
	}
}
