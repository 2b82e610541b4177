/*
 * List-level helpers over quest conditions: all and any checks, the first player-level
 * requirement, and trigger collection.
 */
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.Game {
	public static class QuestsConditionExtensions {
		/// <summary>
		/// A null or empty list passes; null entries are skipped.
		/// </summary>
		public static bool SatisfyAll(this IList<IGameConditionEntity> conditions, Player player) {
			if (conditions == null)
				return true;
			for (var i = 0; i < conditions.Count; i++) {
				var condition = conditions[i];
				if (condition != null && !condition.Satisfy(player)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Same as SatisfyAll, and also reports the first condition that failed, or null on
		/// success.
		/// </summary>
		public static bool SatisfyAll(this IList<IGameConditionEntity> conditions, Player player, out IGameConditionEntity unsatisfied) {
			unsatisfied = null;
			if (conditions == null)
				return true;
			for (var i = 0; i < conditions.Count; i++) {
				var condition = conditions[i];
				if (condition != null && !condition.Satisfy(player)) {
					unsatisfied = condition;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A null list passes, but an empty or all-null list fails.
		/// </summary>
		public static bool SatisfyAny(this IList<IGameConditionEntity> conditions, Player player) {
			if (conditions == null)
				return true;
			for (var i = 0; i < conditions.Count; i++) {
				var condition = conditions[i];
				if (condition != null && condition.Satisfy(player)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gives the Value of the first Level-type PlayerCondition, or -1 when there is none or the
		/// list is null.
		/// </summary>
		public static int PlayerLevelCondition(this IList<IGameConditionEntity> conditions) {
			if (conditions == null)
				return -1;
			for (var i = 0; i < conditions.Count; i++) {
				var entity = conditions[i] as PlayerCondition;
				if (entity != null && entity.ConditionType == PlayerConditionType.Level) {
					return entity.Value;
				}
			}
			return -1;
		}

		/// <summary>
		/// Asks every ITriggerable condition without stopping early, and returns true if any of
		/// them returned true.
		/// </summary>
		public static bool GetGameTriggers(this IList<IGameConditionEntity> conditions, DynamicArray<GameTriggerEntity> buffer) {
			if (conditions == null)
				return false;
			var hasTriggers = false;
			for (var i = 0; i < conditions.Count; i++) {
				var tr = conditions[i] as ITriggerable;
				if (tr != null) {
					hasTriggers |= tr.GetGameTriggers(buffer);
				}
			}
			return hasTriggers;
		}
	}
}
