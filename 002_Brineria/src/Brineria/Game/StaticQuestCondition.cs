/*
 * Condition on a static quest identified by ID: either active for the player or already done.
 * GetGameTriggers adds the player trigger for starting or completing that quest.
 */
using System;
using BRARIMEX.Collections;
using Brineria.Data;

namespace Brineria.Game
{
  public class StaticQuestCondition : IHaveTags, IGameConditionEntity, ITriggerable
  {
    public StaticQuestCondition(QuestConditionType conditionType, int questEntityId)
    {
      ConditionType = conditionType;
      QuestEntityId = questEntityId;
    }

    public int QuestEntityId { get; protected set; }

    public QuestConditionType ConditionType { get; protected set; }

    public static StaticQuestCondition Complete(int questEntityId)
    {
      return new StaticQuestCondition(QuestConditionType.Complete, questEntityId);
    }

    public static StaticQuestCondition Active(int questEntityId)
    {
      return new StaticQuestCondition(QuestConditionType.Active, questEntityId);
    }

    /// <summary>
    /// Active searches the player's active quests by ID. Complete relies on DoneQuestIds alone,
    /// without the IsComplete fallback that ContentQuestCondition uses.
    /// </summary>
    public bool Satisfy(Player player)
    {
      switch (ConditionType)
      {
        case QuestConditionType.Active:
          return GetPlayerQuestEntity(player) != null;
        case QuestConditionType.Complete:
          if (player.Quests.DoneQuestIds.Contains(QuestEntityId))
          {
            return true;
          }
          return false;
        default:
          // Any other type throws.
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Returns the first active quest whose ID matches and which is a StaticQuestEntity. An entry
    /// with the same ID but another type is skipped and the scan goes on; no match gives null.
    /// </summary>
    protected StaticQuestEntity GetPlayerQuestEntity(Player player)
    {
      var quests = player.Quests.Active;
      for (int i = 0; i < quests.Count; i++)
      {
        IQuestEntity entity = quests[i];
        if (entity.ID != QuestEntityId)
        {
          continue;
        }
        var staticQuestEntity = entity as StaticQuestEntity;
        if (staticQuestEntity != null)
        {
          return staticQuestEntity;
        }
      }
      return null;
    }

    public bool GetGameTriggers(DynamicArray<GameTriggerEntity> triggers)
    {
      // Each supported type adds one player trigger with the quest ID as its value; any other type
      // throws, as in Satisfy.
      switch (ConditionType)
      {
        case QuestConditionType.Active:
          triggers.Add(new PlayerTriggerEntity()
          {
            entity = new GameEntity(GameEntityType.Player, 0),
            type = PlayerTriggerEntity.PlayerTriggerType.StartQuest,
            value = QuestEntityId
          });
          return true;
        case QuestConditionType.Complete:

          triggers.Add(new PlayerTriggerEntity()
          {
            entity = new GameEntity(GameEntityType.Player, 0),
            type = PlayerTriggerEntity.PlayerTriggerType.CompleteQuest,
            value = QuestEntityId
          });
          return true;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public IObjectWithTags Tags { get { return tags; } }
    public IObjectWithTags tags;
  }
}
