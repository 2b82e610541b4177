/*
 * Marks a UI window as the finder window; it adds no members.
 */
using Brineria.UI;

namespace Brineria.Game.UI
{
	public interface IFinderWindow : IUIWindow
	{
	}
}
