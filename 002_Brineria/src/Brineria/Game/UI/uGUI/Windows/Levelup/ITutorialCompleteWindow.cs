/*
 * Tutorial-complete window contract that exposes only its command container to callers.
 */
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows.Levelup
{
	public interface ITutorialCompleteWindow : IUIWindow
	{
		CommandContainer Commands { get; }
	}
}
