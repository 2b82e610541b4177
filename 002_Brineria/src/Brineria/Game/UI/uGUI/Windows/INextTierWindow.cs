/*
 * Exposes the next-tier window's data, which uGUINextTierWindow paints on each repaint.
 */
using Brineria.Game.UI.Data;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
	public interface INextTierWindow : IUIWindow
	{
		NextTierWindowData Data { get; }
	}
}
