/*
 * Defines a creature objective that matches CreatureAdvanceData events by action. When its target
 * ID is positive it also requires full entity equality. A matching event advances the objective by
 * the event's count rather than by a fixed step.
 */
using UnityEngine;

namespace Brineria.Game
{
	public sealed class CreatureObjective : AdvanceableBase
	{
		
		public CreatureAction Action { get; protected set; }
		
		public CreatureObjective(GameEntity entity, CreatureAction action)
		{
			Entity = entity;

			Action = action;
		}

		public static CreatureObjective Talk(GameEntity entity)
		{
			return new CreatureObjective(entity, CreatureAction.Talk);
		}

		public static CreatureObjective Work(GameEntity entity)
		{
			return new CreatureObjective(entity, CreatureAction.Work);
		}

		public static CreatureObjective CollectXP(GameEntity entity)
		{
			return new CreatureObjective(entity, CreatureAction.CollectXP);
		}

		public static CreatureObjective LevelUp( GameEntity entity )
		{
			return new CreatureObjective( entity, CreatureAction.ProfLevelUp );
		}

		public int Extra;

		public override int Advance( IAdvanceData advanceData, Player player, int currentStep = 0 )
		{
			CreatureAdvanceData data = advanceData as CreatureAdvanceData;

			if( data == null ) 
			{
				return 0;
			}

			if( data.Action != Action ) 
			{
				return 0;
			}

			if( Entity.ID > 0 ) 
			{
				// Uses Equals on the whole entity, unlike the city and UI objectives, which
				// compare only IDs.
				if( !data.Entity.Equals( Entity ) ) 
				{
					return 0;
				}

			}

			// Example: a CollectXP event with count 40 advances the objective by 40, and a LevelUp
			// event to level 3 returns 3, not 1.
			return data.count;
		}

		public override string ToString()
		{
			return string.Format( "NPCObjective {0} : {1}", Action, Entity );
		}
	}
}
