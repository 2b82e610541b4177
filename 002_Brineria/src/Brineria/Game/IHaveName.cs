/*
 * Marks a type that exposes a name string.
 */
namespace Brineria.Game
{
	public interface IHaveName
	{
		string Name { get; }
	}
}
