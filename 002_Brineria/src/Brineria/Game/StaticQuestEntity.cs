/*
 * Definition of a fixed, non-dynamic quest. It holds a list of StaticQuestTaskEntity, created
 * lazily, and exposes tag-based flags such as trade quest line, skippable trade and achievement.
 * It is offered to a player only while Active is set and the base conditions hold.
 * CreatePlayerQuest binds a new StaticPlayerQuest to this entity.
 */
namespace Brineria.Game
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using BRARIMEX;
    using BRARIMEX.Collections;
    using Brineria.Data;
    public class StaticQuestEntity : QuestEntityBase, ITableEntity<int>, IHaveEntityStatus, IHaveTags, IHaveID, IHaveName, IQuestEntity, IHaveEventTriggers, IHaveHint
    {
        protected List<StaticQuestTaskEntity> staticQuestTasks = default(List<StaticQuestTaskEntity>);
        public TimeOfDay timeOfDay = TimeOfDay.Any;

        public StaticQuestEntity()
        {            
            this.IsDynamic = false;
        }

        IObjectWithTags IHaveTags.Tags { get { return this.tags; } }

        public List<StaticQuestTaskEntity> StaticQuestTasks { get { return this.staticQuestTasks; } set { this.staticQuestTasks = value; } }
        /// <summary>
        /// Creates and stores an empty list when none is set, so after the first read
        /// StaticQuestTasks is no longer null.
        /// </summary>
        public List<StaticQuestTaskEntity> LazyStaticQuestTasks { get { return this.staticQuestTasks ?? CreateTasks(); } }
        /// <summary>
        /// Exposes the lazy list, so reading Tasks also allocates the task list when it is missing.
        /// </summary>
        public override IList Tasks { get { return this.LazyStaticQuestTasks; } }
        public bool ShowPrize { get; set; }
        public EntityStatus EntityStatus { get; set; }
        public string Hint { get; set; }
        public DynamicArray<EventTrigger> EventTriggers { get; set; }
        public bool Active { get; set; }
        public int SkipPrice { get; set; }
        public bool IsTradeQuestLine
        {
            get { return TagUtility.HasTag(this, GameTags.VILLAGE_TRADE_QUESTLINE); }
        }
        public bool IsSkippableTrade { get { return TagUtility.HasTag(this, GameTags.SKIPPABLE_TRADE); } }
        /// <summary>
        /// True when either trade tag is present.
        /// </summary>
        public bool IsAdditionalQuest { get { return IsTradeQuestLine || IsSkippableTrade; } }

        public bool AllowPostQuestTriggers { get { return IsTradeQuestLine; } }
        public bool IsAchievement
        {
            get { return TagUtility.HasTag(this, GameTags.ACHIEVEMENT_QUEST); }
            // Adds or removes the ACHIEVEMENT_QUEST tag, so the getter and the tag set always
            // agree.
            set 
            {
                if (value) tags += GameTags.ACHIEVEMENT_QUEST;
                else tags -= GameTags.ACHIEVEMENT_QUEST;               
            }
        }

        public override QuestData CreatePlayerQuest(Player player)
        {
            // Does not use the player; the new quest is bound to this entity and takes its ID.
            return new StaticPlayerQuest(this);
        }
        protected virtual List<StaticQuestTaskEntity> CreateTasks()
        {
            return this.staticQuestTasks = new List<StaticQuestTaskEntity>();
        }
        /// <summary>
        /// Appends "Active: &lt;value&gt;" on one line and "SkipPrice: &lt;value&gt;" on the next,
        /// after the base text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());
            builder.AppendLine();
            builder.Append("Active: "); builder.AppendLine(this.Active.ToString());            
            builder.Append("SkipPrice: "); builder.Append(this.SkipPrice);
            return builder.ToString();
        }
        /// <summary>
        /// An inactive quest is rejected before the base conditions are checked.
        /// </summary>
        public override bool Satisfy(Player player)
        {
            return this.Active && base.Satisfy(player);
            
        }
    }
}
