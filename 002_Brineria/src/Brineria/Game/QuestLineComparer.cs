/*
 * Orders quest lines by ascending priority, with null before any line and two nulls equal.
 */
using System.Collections.Generic;

namespace Brineria.Game
{

    public sealed class QuestLineComparer : IComparer<IQuestLine>
    {
        /// <summary>
        /// Returns a new stateless comparer on each access.
        /// </summary>
        public static IComparer<IQuestLine> Default
        {
            get
            {
                return new QuestLineComparer();
            }
        }

        public int Compare(IQuestLine x, IQuestLine y)
        {
            if (x == null)
            {
                return y != null ? -1 : 0;
            }

            if (y == null)
            {
                return 1;
            }

            return x.Priority.CompareTo(y.Priority);
        }
    }
}
