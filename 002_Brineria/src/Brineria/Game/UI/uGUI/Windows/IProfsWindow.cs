/*
 * Contract of the professionals window: its data, active collection, layout switching and focusing
 * a worker by id.
 */
using Brineria.Game.UI.Data;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
	public interface IProfsWindow : IUIWindow
	{
		ProfsWindowData Data { get; }

		ItemCollectionEntity ActiveCollection { get; }

		void SetLayout(ProfsWindowTools.Layout layout);

		void FocusWorker(int workerID);
	}
}
