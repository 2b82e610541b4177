/*
 * Groups quests into achievement chains by linking each quest to the one its first completion
 * condition names. Results go into buffer as one AchievementEntity per chain, with the chain's
 * quests submitted in order.
 */
using System.Collections.Generic;

namespace Brineria.Game
{
	public static class QuestUtility
	{
		private struct QuestRelation
		{
			public IQuestEntity quest;
			public int nextID;
			public int prevID;
		}

		/// <summary>
		/// Shared scratch state, cleared at the start of every ToAchievements call.
		/// </summary>
		static readonly BRARIMEX.Collections.DynamicArray<int> roots;
		static readonly Dictionary<int, QuestRelation> relations;

		static QuestUtility()
		{
			roots = new BRARIMEX.Collections.DynamicArray<int>();
			relations = new Dictionary<int, QuestRelation>(BRARIMEX.Int32Comparer.Default);
		}

		public static void ToAchievements(this IList<IQuestEntity> quests, System.Collections.IList buffer)
		{
			roots.Clear();
			relations.Clear();

			// init graph
			for (int i = 0, c = quests.Count; i < c; i++)
			{
				var quest = quests[i];

				var id = quest.PrimaryKey;

				QuestRelation relation;
				// A missing entry yields a default relation; an entry already made by a successor
				// keeps its nextID, so input order does not matter for links.
				relations.TryGetValue(id, out relation);
				relation.quest = quest;

				// triggered
				var seqCondition = GetSequenceCondition(quest);
				if (seqCondition != null)
				{
					relation.prevID = seqCondition.QuestEntityId;

					QuestRelation prevRelation;
					relations.TryGetValue(relation.prevID, out prevRelation);
					// If two quests name the same predecessor, the later one overwrites nextID and
					// the earlier is left out of every chain.
					prevRelation.nextID = id;
					relations[relation.prevID] = prevRelation;
				}
				else
				{
					roots.Add(id);
				}

				relations[id] = relation;
			}

			// traverse
			for (int i = 0; i < roots.size; i++)
			{
				var id = roots.array[i];

				var achiv = new AchievementEntity();
				// Chains end at an ID of zero or less or at an ID not among the quests; for 1→2→3,
				// quest 3's nextID stays zero.
				while (id > 0)
				{
					QuestRelation relation;
					relations.TryGetValue(id, out relation);
					if (relation.quest == null)
					{
						break;
					}
					achiv.SubmitNext(relation.quest);
					id = relation.nextID;
				}

				if (achiv.IsEmpty)
				{
					continue;
				}

				buffer.Add(achiv);
			}
		}

		/// <summary>
		/// Picks the first condition requiring another quest's completion; later ones are ignored,
		/// and null means the quest starts a chain.
		/// </summary>
		private static StaticQuestCondition GetSequenceCondition(
			IQuestEntity quest)
		{
			var conditions = quest.Conditions;
			if (conditions == null)
			{
				return null;
			}

			StaticQuestCondition cond = null;
			for (int i = 0, c = conditions.Count; i < c; i++)
			{
				var condition = conditions[i];

				var qc = condition as StaticQuestCondition;
				if (qc == null)
				{
					continue;
				}

				if (qc.ConditionType != QuestConditionType.Complete)
				{
					continue;
				}

				if (cond == null)
				{
					cond = qc;
				}
			}

			return cond;
		}
	}
}
