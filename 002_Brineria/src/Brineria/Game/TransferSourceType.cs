/*
 * Where a transfer comes from: no particular source, or a buff.
 */
namespace Brineria.Game
{
	public enum TransferSourceType
	{
		None,
		Buff
	}
}
