namespace Brineria.Game.Trades
{
	public enum PlayerTradeType
	{
		Regular = 0,
		None = 0,
		Normal,
		Fast,
		Hard,
		Motivated
	}
}
