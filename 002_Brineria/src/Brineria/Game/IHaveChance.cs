/*
 * Marks a type that exposes a float chance value.
 */
namespace Brineria.Game
{
	public interface IHaveChance
	{
		float Chance { get; }
	}
}
