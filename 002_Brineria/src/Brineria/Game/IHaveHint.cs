/*
 * Marks a type that exposes a hint string.
 */
namespace Brineria.Game
{
	public interface IHaveHint
	{
		string Hint { get; }
	}
}
