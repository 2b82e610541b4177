/*
 * Base for one task of a quest: its ID, the owning quest, the objective that scores progress and
 * the number of steps needed to finish.
 */
using System.Linq;
using System.Text;

namespace Brineria.Game
{
  public abstract class QuestTaskEntityBase : IHaveID, IQuestTaskEntity
  {
    protected QuestTaskEntityBase(int id, IQuestEntity questEntity)
      : this(id)
    {
      QuestEntity = questEntity;
    }

    /// <summary>
    /// MaxSteps defaults to 1. The two-argument constructor runs this one first and then sets
    /// QuestEntity.
    /// </summary>
    protected QuestTaskEntityBase(int id)
    {
      ID = id;
      MaxSteps = 1;
    }

    public int ID { get; set; }

    [UnityEngine.HideInInspector]
    public IQuestEntity QuestEntity { get; set; }
    public AdvanceableBase Objective { get; set; }
    public int MaxSteps { get; set; }

    public override string ToString()
    {
      var stringBuilder = new StringBuilder("QuestTaskEntityBase ID: ");
      stringBuilder.Append(ID);
      stringBuilder.Append(" MaxSteps: ");
      stringBuilder.Append(MaxSteps);
      stringBuilder.AppendLine();
      stringBuilder.Append(Objective);
      return stringBuilder.ToString();
    }
  }
}
