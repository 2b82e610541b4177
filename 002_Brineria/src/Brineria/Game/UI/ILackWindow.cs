/*
 * A UI window that shows a LackWindowData, exposed read-only.
 */
using Brineria.Game.UI.Data;
using Brineria.UI;

namespace Brineria.Game.UI
{
	public interface ILackWindow : IUIWindow
	{
		LackWindowData Data { get; }
	}
}
