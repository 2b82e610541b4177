/*
 * Runs the actions of a base-construction window: checking whether a base can be opened, hiring a
 * collection, advancing the construction, and opening the collections or finder window. One shared
 * instance is reached through Mono. Each action reads the building from the window's
 * Data.Construction.
 */
namespace Brineria.Game.UI
{
	using Brineria.UI;

	public class BaseConstructionWindow
	{
		private static BaseConstructionWindow _mono;

		public static BaseConstructionWindow Mono
		{
			// Created on first access and reused after that.
			get { return _mono ?? (_mono = new BaseConstructionWindow()); }
		}

		public bool CanOpenBase(IBaseConstructionWindow window)
		{
			return window.Data.Construction != null && ContractService.HasBaseOpenItems(window.Data.Construction);
		}

    public void Hire(IBaseConstructionWindow window, ItemCollectionEntity collection)
    {
      // When GameState.Hire returns false, the building and collection are saved in
      // IntentService.OpenConstruction, the finder window opens and this window closes. When it
      // returns true, the window only repaints.
      if (!GameState.Hire(collection)) 
      {
            IntentService.OpenConstruction.PlayerBuilding = window.Data.Construction;
            IntentService.OpenConstruction.Collection = collection;
            OpenFinderWindow(window.Data.Construction, collection);
            window.Close();
      }
      else
        window.Repaint();
    }

    public void SeeItems(IBaseConstructionWindow window, int workerID)
    {
      OpenCollectionsWindow(workerID);
    }

    public void OpenConstructionBase(IBaseConstructionWindow window)
		{
			PlayerBuilding construction = window.Data.Construction;
			// A negative result returns before Close, so the window stays open.
			if(ContractService.CanOpenBaseConstruction(construction) < 0) return;

			// Close ourself!
			window.Close();

			var collection = IntentService.Collection.FinderEntry;
			// If no finder entry is set, or it belongs to another building, the camera moves first
			// and advancing waits for the motion to finish. If MoveToConstruction returns false,
			// nothing advances.
			if(collection == null || collection.playerBuilding != window.Data.Construction)
			{
				if(CameraService.MoveToConstruction(construction))
				{
					CameraControl.Mono.WaitForMotionComplete().Done(() => ContractService.AdvanceConstruction(construction));
				}
			}
			else
			{
				ContractService.AdvanceConstruction(construction);
			}
		}

		public bool OpenCollectionsWindow(ItemCollectionEntity entity)
		{
			// The award's ItemID is passed on as the worker ID to focus.
			return OpenCollectionsWindow(entity.Award.ItemID);
		}

		public bool OpenCollectionsWindow(int workerID)
		{
			var window = WindowService.CollectionsWindow;
			if(window == null) return false;

			window.Open().ToFront();
			window.FocusWorker(workerID);
			window.Repaint();
			return true;
		}

		public bool OpenFinderWindow(PlayerBuilding construction, ItemCollectionEntity entity)
		{
			var window = WindowService.FinderController;
			if(window == null) return false;

			// Collection and layout are set before Focus so the window shows them when it comes
			// up.
			window.Data.Collection = entity;
			window.Layout = uGUI.Windows.uGUIFinderController.LayoutType.ProfCollection;
			window.Focus();
			return true;
		}
	}

}
