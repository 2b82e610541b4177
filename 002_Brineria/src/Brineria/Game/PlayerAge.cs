/*
 * Player age groups: kid or adult.
 */
namespace Brineria.Game
{
	public enum PlayerAge
	{
		Kid,
		Adult
	}
}
