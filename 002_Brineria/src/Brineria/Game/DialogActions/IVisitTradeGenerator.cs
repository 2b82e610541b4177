namespace Brineria.Game.DialogActions
{
	/// <summary>
	/// Makes the trades of visiting traders.
	/// </summary>
	public interface IVisitTradeGenerator
	{
	}
}
