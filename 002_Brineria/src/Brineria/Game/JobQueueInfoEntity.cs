using BRARIMEX.Collections;

namespace Brineria.Game
{
	/// <summary>
	/// One job queue slot of a building: what unlocking it costs and when it is open.
	/// </summary>
	public class JobQueueInfoEntity
	{
		public DynamicArray<GameEntityCount> price;
		public DynamicArray<IGameConditionEntity> conditions;
	}
}
