/*
 * Carries a creature event to CreatureObjective: the entity involved, a CreatureAction and an
 * amount, which becomes the progress when the event matches. The meaning of count depends on the
 * action. Talk and Work default it to 1, CollectXP takes it from the caller, and LevelUp stores
 * the reached level in it.
 */
using UnityEngine;

namespace Brineria.Game
{
	public class CreatureAdvanceData : IAdvanceData
	{
		public GameEntity Entity { get; protected set; }
		public CreatureAction Action { get; protected set; }

		public int count { get; set; }

		public CreatureAdvanceData()
		{

		}

		public static CreatureAdvanceData Talk(GameEntity entity, int count = 1)
		{
			return new CreatureAdvanceData()
			{
				Entity = entity,
				count = count,
				Action = CreatureAction.Talk
			};
		}

		public static CreatureAdvanceData Work(GameEntity entity, int count = 1)
		{
			return new CreatureAdvanceData()
			{
				Entity = entity,
				count = count,
				Action = CreatureAction.Work
			};
		}

		public static CreatureAdvanceData CollectXP( GameEntity entity, int count )
		{
			return new CreatureAdvanceData()
			{
				Entity = entity,
				count = count,
				Action = CreatureAction.CollectXP
			};

		}

		public static CreatureAdvanceData LevelUp( GameEntity entity, int level )
		{
			return new CreatureAdvanceData()
			{
				Entity = entity,
				count = level,
				Action = CreatureAction.ProfLevelUp
			};
		}

		public override string ToString()
		{
			return string.Format( "CreatureAdvanceData {0} : {1}", Action, Entity );
		}
	}
}
