/*
 * A UI window contract that also exposes its base construction data.
 */
using Brineria.Game.UI.Data;

namespace Brineria.UI
{
	public interface IBaseConstructionWindow : IUIWindow
	{
		BaseConstructionWindowData Data { get; }
	}
}
