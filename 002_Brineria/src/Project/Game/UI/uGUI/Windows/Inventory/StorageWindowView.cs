/*
 * Shows the items held in one storage and a bar of how full it is. SetData is the only entry
 * point: it resets the list to the top, fills the items and draws ItemCount against Capacity.
 */
using Brineria.UI.uGUI;
using UI = Brineria.UI.uGUI.Elements;
using UnityEngine.UI;
using Brineria.UI;
using Brineria.Game.UI.uGUI.Elements;
using TMPro;
using Project.Game.UI.uGUI.Elements;

namespace Project.Game.UI.uGUI.Windows.Inventory {
    public class StorageWindowView : Brineria.Game.UI.View<StorageWindowView.Links> {

        #region LifeCircle

        protected override void OnInitialize() {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);
            // Events raised by item views use Bubble routing, so they pass up to parent listeners.
            _.InventoryItems.EventListener.EventRoute = EventRouting.Bubble;
        }

        #endregion

        #region PublicState
        public void SetData(Brineria.Game.UI.Data.InventoryWindowData model) {
            // A value of 1 is the top of a ScrollRect, so every refill starts at the first row.
            _.ItemsScroll.verticalNormalizedPosition = 1f;
            _.InventoryItems.SetData(model.inventory);
            _.CapacityProgressBar.SetProgress(model.ItemCount, model.Capacity);
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
            _.InventoryItems.ReleaseResources();
        }
        #endregion

        #region Links

        public class Links : UILinksStore {
            public FilledProgressBar CapacityProgressBar { get { return RequireLinks<FilledProgressBar>("capacity-progress-bar"); } }
            public ScrollRect ItemsScroll { get { return GetComponentByObject<ScrollRect>("items-scroll"); } }
            public GameEntityCountDataGroup InventoryItems { get { return RequireView<GameEntityCountDataGroup>("inventory-items"); } }

        }

        #endregion
    }
}
