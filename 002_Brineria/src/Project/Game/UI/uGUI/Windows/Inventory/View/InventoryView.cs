/*
 * Root view of the inventory window. It joins the storage list, the upgrade widget and two popups,
 * one for missing resources and one for congratulations. The upgrade and buy events of its widgets
 * are re-emitted on its own dispatcher, where the mediator ties them. Its public methods are how
 * the mediator redraws data and shows or hides the popups, and any click on the view hides both
 * popups.
 */
using Brineria.UI;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using System;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.Windows;
using Project.Game.UI.uGUI.Windows.Inventory.View;

namespace Project.Game.UI.uGUI.Windows.Inventory.View {
    public class InventoryView : Brineria.Game.UI.View<InventoryView.Links> {
        /// <summary>
        /// Event IDs that the child widgets emit. They are forwarded here so the mediator only
        /// listens to the view's dispatcher.
        /// </summary>
        public static EventID UPGRADE = ("Upgrade");

        public static EventID BUY_MISSING_RESOUCES = ("BUY_MISSING_RESOUCES");

        #region LifeCircle

        protected override void OnInitialize() {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            _.CloseButton.SubscribeClick(() => NotifyClose());

            // Forwarding lets widget events reach uGUIInventoryWindow, which ties UPGRADE and
            // BUY_MISSING_RESOUCES on this dispatcher.
            _.StorageUpgradeWidget.Dispatcher.Subscribe(UPGRADE).To(Dispatcher);
            _.StorageMissingResourcesWidget.Dispatcher.Subscribe(BUY_MISSING_RESOUCES).To(Dispatcher);
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, CleanWidgets);
        }

        /// <summary>
        /// The optional argument lets this method serve both as the pointer-click listener and as a
        /// direct call.
        /// </summary>
        public void CleanWidgets(uGUIEventListener e = null) {
            _.StorageMissingResourcesWidget.SetVisible(false);
            _.StorageCongratulationWidget.SetVisible(false);
        }

        #endregion

        #region PublicState

        public void UpdateInventoryData(Brineria.Game.UI.Data.InventoryWindowData model) {
            var title = Brineria.Game.TextService.InventoryWindow.GetStorageName(model.StorageType);
            _.TitleText.SetText(title);
            _.StorageWindow.SetData(model);
            _.StorageUpgradeWidget.SetData(model);
            // The upgrade offer is hidden when no next storage level exists, although its data is
            // still set.
            _.StorageUpgradeWidget.SetVisible(model.HasNextStorageLevel);
        }

        public override void ReleaseResources() {
            base.ReleaseResources();
            _.StorageWindow.ReleaseResources();
            _.StorageMissingResourcesWidget.ReleaseResources();
            _.StorageUpgradeWidget.ReleaseResources();
        }

        /// <summary>
        /// The popup is filled before it is shown, so it opens with the current missing items and
        /// cost.
        /// </summary>
        public void ShowMissingResources(Brineria.Game.UI.Data.InventoryWindowData model) {
            _.StorageMissingResourcesWidget.SetData(model);
            _.StorageMissingResourcesWidget.SetVisible(true);
        }

        public void ShowCongrats(Brineria.Game.UI.Data.InventoryWindowData model) {
            _.StorageCongratulationWidget.SetVisible(true);
            _.StorageCongratulationWidget.SetData(model);
        }

        #endregion

        #region Links

        public class Links : uGUIElement.ElementLinker {
            public AnimatedButton CloseButton { get { return RequireLinks<AnimatedButton>("close-button"); } }
            public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }

            public StorageWindowView StorageWindow { get { return RequireView<StorageWindowView>("storage-window"); } }
            public StorageUpgradeWidget StorageUpgradeWidget { get { return RequireView<StorageUpgradeWidget>("increase-widget"); } }
            public StorageMissingResourcesWidget StorageMissingResourcesWidget { get { return RequireView<StorageMissingResourcesWidget>("missing-resources-widget"); } }
            public StorageCongratulationWidget StorageCongratulationWidget { get { return RequireView<StorageCongratulationWidget>("congratulation-widget"); } }
        }

        #endregion
    }
}
