/*
 * Delegate type for a callback that receives a StateRef<T> to act on.
 */
namespace Brineria.Game.UI
{
	public delegate void StateModifier<T>(StateRef<T> f);
}
