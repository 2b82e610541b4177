/*
 * Orders quests by level requirement, then order ID, then their quest lines' order under
 * questLineComparer.
 */
using System.Collections.Generic;

namespace Brineria.Game
{

    public sealed class QuestEntityComparer : IComparer<IQuestEntity>
    {
        public IComparer<IQuestLine> questLineComparer;

        /// <summary>
        /// Returns a new comparer on each access, wired to the default quest line comparer.
        /// </summary>
        public static IComparer<IQuestEntity> Default
        {
            get
            {
                return new QuestEntityComparer
                {
                    questLineComparer = QuestLineComparer.Default
                };
            }
        }

        public int Compare(IQuestEntity x, IQuestEntity y)
        {
            // Null sorts before any quest, and two nulls compare equal.
            if (x == null)
            {
                return y != null ? -1 : 0;
            }

            if (y == null)
            {
                return 1;
            }

            var xLevel = x.LevelCondition();
            var yLevel = y.LevelCondition();

            var rLevel = xLevel.CompareTo(yLevel);
            if (rLevel != 0)
            {
                return rLevel;
            }

            // questLineComparer must be set before quests with equal level and order ID are
            // compared.
            var rOrder = x.OrderID.CompareTo(y.OrderID);
            return rOrder == 0 ? questLineComparer.Compare(x.QuestLine, y.QuestLine) : rOrder;
        }
    }
}
