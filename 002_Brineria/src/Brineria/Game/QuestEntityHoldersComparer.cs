/*
 * Orders quest holders by the wrapped entity comparer, then by ascending orderPriority on ties.
 */
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.Game {
	public sealed class QuestEntityHoldersComparer : IComparer<QuestEntityHolder> {
		public IComparer<IQuestEntity> questEntityComparer;

		public int Compare(QuestEntityHolder x, QuestEntityHolder y) {
			int compared = questEntityComparer.Compare(x.questEntity, y.questEntity);
			return compared == 0 ? x.orderPriority.CompareTo(y.orderPriority) : compared;
		}

		/// <summary>
		/// Each access builds a new comparer around QuestEntityComparer.Default.
		/// </summary>
		public static IComparer<QuestEntityHolder> Default { get {return new QuestEntityHoldersComparer { questEntityComparer = QuestEntityComparer.Default };} }
	}
}
