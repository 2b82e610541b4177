/*
 * Opens the storage expansion window for a storage type, initializing the window's model with that
 * type before opening it.
 */
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.Commands;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX;

namespace Brineria.Game.Commands
{
	public struct ShowExpandStorageEvent
	{
		/// <summary>
		/// Storage type id handed to the window model's Initialize.
		/// </summary>
		public int storageType;
		/// <summary>
		/// Optional commerce agent; the one-argument constructor leaves it null, and Execute does
		/// not read it.
		/// </summary>
		public ICommerceAgent transfer;

	    public ShowExpandStorageEvent(int storageType)
	    {
	        this.storageType = storageType;
	        this.transfer = null;
	    }

		public ShowExpandStorageEvent(int storageType, ICommerceAgent transfer)
		{
			this.storageType = storageType;
			this.transfer = transfer;
		}
	}

	public class ShowExpandStorageCommand : EventCommand<ShowExpandStorageEvent>
	{
		static ShowExpandStorageCommand()
		{
			#region Command Factory
			BRARIMEX.Factory.Initialize(typeof(ShowExpandStorageCommand), () => new ShowExpandStorageCommand());
			#endregion
		}

		public override void Execute(IEvent evt, ShowExpandStorageEvent data)
		{
			uGUIExpandStorageWindow window = WindowService.ExpandStorageWindow;
			window.model.Initialize(data.storageType);
			window.Open(true);
		}
	}
}
