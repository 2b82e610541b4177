/*
 * Condition on a content quest entity's state for a player: either present as a player quest
 * (Active) or finished (Complete).
 */
using System;
using Brineria.Data;
using UnityEngine;

namespace Brineria.Game
{
	public class ContentQuestCondition : IHaveTags, IGameConditionEntity
	{
		public ContentQuestCondition(QuestConditionType conditionType, ContentQuestEntity questEntity)
		{
			ConditionType = conditionType;
			QuestEntity = questEntity;
		}

		public QuestConditionType ConditionType
		{
			get;
			protected set;
		}

		public ContentQuestEntity QuestEntity
		{
			get;
			protected set;
		}

		public static ContentQuestCondition Active(ContentQuestEntity questEntity)
		{
			return new ContentQuestCondition(QuestConditionType.Active, questEntity);
		}

		public static ContentQuestCondition Complete(ContentQuestEntity questEntity)
		{
			return new ContentQuestCondition(QuestConditionType.Complete, questEntity);
		}

		/// <summary>
		/// Active only asks whether GetPlayerQuest finds quest data for the entity. Complete first
		/// checks HasDone, then falls back to quest data already marked IsComplete, so either
		/// source is enough.
		/// </summary>
		public bool Satisfy(Player player)
		{
			switch (ConditionType)
			{
				case QuestConditionType.Active:
                    QuestData activeQuestData = player.Quests.GetPlayerQuest(QuestEntity, true);
					return activeQuestData != null;
				case QuestConditionType.Complete:
					if (player.Quests.HasDone(QuestEntity))
					{
						return true;
					}
					QuestData completedQuestData = player.Quests.GetPlayerQuest(QuestEntity, true);
					return completedQuestData != null && completedQuestData.IsComplete;
				default:
					// Any other condition type throws.
					throw new ArgumentOutOfRangeException();
			}
		}

		public override string ToString()
		{
			return string.Format("@QuestCondition {0}:{1}", ConditionType, QuestEntity);
		}

		public IObjectWithTags Tags { get { return tags; } }
		public IObjectWithTags tags;
	}
}
