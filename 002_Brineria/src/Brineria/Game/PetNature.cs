/*
 * Pet nature categories; None is member zero and therefore the default value.
 */
namespace Brineria.Game
{
	public enum PetNature
	{
		None,
		Air,
		Land,
		Water,
	}
}
