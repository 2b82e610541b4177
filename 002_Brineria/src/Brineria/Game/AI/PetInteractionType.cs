/*
 * Kinds of pet interaction: Tap, Feed or Decor; Tap is the default zero.
 */
namespace Brineria.Game.AI
{
	public enum PetInteractionType
	{
		Tap,
		Feed,
		Decor,
	}
}
