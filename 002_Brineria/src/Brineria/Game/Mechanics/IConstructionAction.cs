namespace Brineria.Game.Mechanics
{
	/// <summary>
	/// A game action about a construction: what it was paid in and which construction (and its
	/// base) it concerns; -1 stands for no construction.
	/// </summary>
	public interface IConstructionAction : IGameAction
	{
		CurrencyType Currency { get; set; }
		int ConstructionID { get; set; }
		int ConstructionBaseID { get; set; }
	}
}
