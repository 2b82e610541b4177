/*
 * Pet rarity tiers; None is member zero and therefore the default value.
 */
namespace Brineria.Game
{
	public enum PetRariry
	{
		None,
		Common,
		Rare,
		Special
	}
}
