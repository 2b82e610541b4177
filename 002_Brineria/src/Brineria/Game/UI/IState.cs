/*
 * Exposes whether a state is marked dirty, without letting callers change it.
 */
namespace Brineria.Game.UI
{
	public interface IState
	{
		bool Dirty { get; }
	}
}
