/*
 * Quest condition on the player's staff: enough professionals with a given ID, or one at a given
 * proficiency level.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game {
	public class StaffCondition : IHaveTags, IGameConditionEntity {
		public IObjectWithTags tags;

		public StaffCondition(StaffConditionType conditionType, int id, int count) {
			ConditionType = conditionType;
			Id = id;
			Count = count;
		}

		public int Count { get; protected set; }
		public int Id { get; protected set; }
		public StaffConditionType ConditionType { get; protected set; }

		public static StaffCondition HasProf(int id, int count = 1) {
			return new StaffCondition(StaffConditionType.HasProf, id, count);
		}

		/// <summary>
		/// For this type, Count carries the required level.
		/// </summary>
		public static StaffCondition ProfLevel(int id, int level) {
			return new StaffCondition(StaffConditionType.ProfLevel, id, level);
		}

		public bool Satisfy(Player player) {
			switch (ConditionType) {
			case StaffConditionType.HasProf: {
				int fills = 0;
				var profs = player.Staff.Profs;
				if (profs == null)
					return false;
				// Counts matching professionals and stops once Count is reached; HasProf(7, 2)
				// with three matches stops after the second. A null Profs list fails even when
				// Count is 0.
				for (int i = profs.Count, prof = 0; fills < Count && prof < i; prof++) {
					var p = profs[prof];
					if (p.Entity != null && p.Entity.ID == Id) {
						fills++;
					}
				}
				return fills >= Count;
			}
			case StaffConditionType.ProfLevel: {
				var p = player.Staff.GetProf(Id);
				return p != null && p.Proficiency.Level >= Count;
			}
			default:
				// Unknown types throw.
				throw new ArgumentOutOfRangeException();
			}
		}

		public IObjectWithTags Tags { get { return tags; } }
	}
}
