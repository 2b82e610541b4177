/*
 * Combinable trade kinds as bit flags; Regular and None both equal 0.
 */
namespace Brineria.Game.Trades
{
	[System.Flags]
	public enum PlayerTradeType
	{
		Regular = 0,
		None = 0,
		Normal = 1,
		Fast = 2,
		Hard = 4,
		Motivated = 8
	}
}
