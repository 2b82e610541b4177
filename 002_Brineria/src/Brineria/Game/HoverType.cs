/*
 * Kinds of thing the pointer can hover; None is the zero value.
 */
namespace Brineria.Game
{
	public enum HoverType
	{
		None,
		GameEntity,
		RuntimeJob,
		Worker,
		Open,
		Money,
		Coins,
		Road,
		Contract,
		ContractCreator,
		Clock,
		Advance,
		Wood,
		Ore,
		Oil,
		Corn
	}
}
