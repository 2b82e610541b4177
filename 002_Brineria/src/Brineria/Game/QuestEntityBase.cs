/*
 * Common data for a quest definition: ID, texts, icon, order, conditions, reward, price and tag
 * set; tasks and the player-side quest are left to subclasses. Each list has a plain property that
 * may return null and a Lazy property that creates and stores an empty list on first use. Satisfy
 * goes through the lazy conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brineria.Data;
using Brineria.Game.Jobs;
using Brineria.ResourceSystem;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brineria.Game
{
  public abstract class QuestEntityBase : ITableEntity<int>, IQuestEntity
  {
    /// <summary>
    /// The backing lists start null; the Lazy getters and the Create methods fill them.
    /// </summary>
    protected List<IGameConditionEntity> conditions;
    public ObjectWithTags tags;
    List<ProbableRewardItem> reward;
    List<GameEntityCount> price;

    protected QuestEntityBase()
    {
    }

    #region ITableEntity<int>

    public int ID { get; set; }

    public int PrimaryKey
    {
      get { return ID; }
    }

    #endregion

    #region IQuestEntity

    public List<ProbableRewardItem> Reward
    {
      get { return reward; }
      set { reward = value; }
    }

    /// <summary>
    /// Returns the stored list, or calls CreateReward, which stores what it builds so later calls
    /// return the same list.
    /// </summary>
    public List<ProbableRewardItem> LazyReward
    {
      get { return reward ?? CreateReward(); }
    }

    public List<IGameConditionEntity> Conditions
    {
      get { return conditions; }
      set { conditions = value; }
    }

    public List<IGameConditionEntity> LazyConditions
    {
      get { return conditions ?? CreateConditions(); }
    }

    public List<GameEntityCount> Price
    {
      get { return price; }
      set { price = value; }
    }

    public List<GameEntityCount> LazyPrice
    {
      get { return price ?? CreatePrice(); }
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public AssetUri IconPath { get; set; }
    public int OrderID { get; set; }

    public abstract System.Collections.IList Tasks { get; }
    public abstract QuestData CreatePlayerQuest(Player player);

    public IQuestLine QuestLine { get; set; }

    /// <summary>
    /// Subclasses can override this to add checks; the base only evaluates the conditions.
    /// </summary>
    public virtual bool Satisfy(Player player)
    {
      return SatisfyConditions(player);
    }

    public bool IsDynamic { get; set; }

    public IObjectWithTags Tags
    {
      get { return tags; }
    }

    #endregion

    protected bool SatisfyConditions(Player player)
    {
      var conds = LazyConditions;
      // A null list from an overriding CreateConditions counts as no conditions and passes.
      return conds == null || conds.SatisfyAll(player);
    }

    /// <summary>
    /// Assigns the field and returns it in one expression, so the Lazy getter and later reads share
    /// one list.
    /// </summary>
    protected virtual List<IGameConditionEntity> CreateConditions()
    {
      return conditions = new List<IGameConditionEntity>();
    }

    protected virtual List<ProbableRewardItem> CreateReward()
    {
      return reward = new List<ProbableRewardItem>();
    }

    protected virtual List<GameEntityCount> CreatePrice()
    {
      return price = new List<GameEntityCount>();
    }

    /// <summary>
    /// Builds a multi-line debug dump. It reads the plain properties, so absent lists print as null
    /// instead of being created.
    /// </summary>
    public override string ToString()
    {
      var stringBuilder = new StringBuilder("QuestEntityBase ID: ");
      stringBuilder.Append(ID);
      stringBuilder.Append(" Level: ");
      // The level comes from the LevelCondition extension called on this quest.
      stringBuilder.Append(this.LevelCondition());
      stringBuilder.Append(" OrderID: ");
      stringBuilder.Append(OrderID);
      stringBuilder.Append(" Name: ");
      stringBuilder.Append(Name);
      stringBuilder.Append(" Icon: ");
      stringBuilder.AppendLine(IconPath.AsText());
      stringBuilder.Append(" Description: ");
            stringBuilder.AppendLine(Description);
            stringBuilder.AppendLine();
      if (Conditions != null)
      {
        stringBuilder.AppendLine("--Conditions:");
        foreach (var condition in Conditions)
        {
          stringBuilder.AppendLine(condition.ToString());
        }
      }
      else
      {
        stringBuilder.AppendLine("--Conditions: null");
      }

      // Tasks is abstract, so each subclass decides what list, if any, gets printed.
      if (Tasks != null)
      {
        stringBuilder.AppendLine();
        stringBuilder.AppendLine("--Tasks:");
        foreach (var task in Tasks)
        {
          stringBuilder.AppendLine(task.ToString());
        }
      }
      else
      {
        stringBuilder.AppendLine("--Tasks: null");
      }

      if (Reward != null)
      {
        stringBuilder.AppendLine();
        stringBuilder.AppendLine("--Reward:");
        foreach (var rewardItem in Reward)
        {
          stringBuilder.AppendLine(rewardItem.ToString());
        }
      }
      else
      {
        stringBuilder.AppendLine("--Reward: null");
      }

      return stringBuilder.ToString();
    }


    #region TaskGoal
	public QuestAssist Assist { get; set; }
    /// <summary>
    /// Builds a new assist on each call and does not store it in Assist.
    /// </summary>
    public QuestAssist DefaultQuestAssist()
    {
		return new DefaultQuestAssist(GameEntity.Item(421));
    }
    #endregion
  }
}
