/*
 * A UI window contract with construction context data, plus calls to mark it dirty, show it and
 * close it.
 */
using Brineria.Game.UI.Data;

namespace Brineria.UI
{
	public interface IConstructionContextWindow : IUIWindow
	{
		ConstructionContextData Data { get; }

		void SetDirty();

		void SetVisible(bool visible, bool animate = false);

		void Close(bool animate = true);
	}
}
