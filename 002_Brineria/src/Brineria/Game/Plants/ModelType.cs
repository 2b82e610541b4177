namespace Brineria.Game.Plants
{
	/// <summary>
	/// What a planted thing is, as its entity type code.
	/// </summary>
	public enum ModelType
	{
		Job = GameEntity.JOB,
		Item = GameEntity.ITEM
	}
}
