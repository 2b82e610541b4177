/*
 * Keeps an ordered list of quests as a single table entity, keyed by the ID of the first quest
 * submitted. Quests are appended in the order SubmitNext is called, and a null quest is refused
 * with an exception.
 */
using System;
using Brineria.Data;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public class AchievementEntity : ITableEntity<int>
	{
		public readonly DynamicArray<IQuestEntity> quests;

		public AchievementEntity()
		{
			quests = new DynamicArray<IQuestEntity>();
		}

		public int PrimaryKey { get { return quests.array[ 0 ].ID; } }

		public bool IsEmpty { get { return quests.size < 1; } }

		public void SubmitNext( IQuestEntity quest )
		{
			if( quest == null )
			{
				throw new ArgumentNullException( "quest" );
			}

			quests.Add( quest );
		}
	}
}
