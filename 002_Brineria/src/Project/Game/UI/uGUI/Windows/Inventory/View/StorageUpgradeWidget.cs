/*
 * Offer to raise storage capacity, showing the current and next capacity and the items the upgrade
 * costs. The increase button emits UPGRADE, which InventoryView forwards to the mediator. The
 * mediator then either shows the missing items or resizes the storage.
 */
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.Symbols;

namespace Project.Game.UI.uGUI.Windows.Inventory.View {
    public class StorageUpgradeWidget : Brineria.Game.UI.View<StorageUpgradeWidget.Links>, Brineria.Game.UI.IStaticRenderer {
        public bool isDefaultState = true;

        protected override void OnInitialize() {
            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);
            _.IncreaseButton.SubscribeClick(() => { Dispatcher.EmitID(InventoryView.UPGRADE); });
            // Every item view the group registers gets showHaveCount set before it is used.
            _.Items.RegisterItemViewHandler += itemView => {
                itemView.showHaveCount = true;
            };
        }

        #region IRepaintable implementation

        public void RenderStatic() {
            _.IncreaseButton.Label.SetText(Brineria.Game.TextService.InventoryWindow.UpgradeButton);
        }

        public void SetData(Brineria.Game.UI.Data.InventoryWindowData model) {
            // The label pairs Capacity with NextLevelCapacity, for example 100 now and 150 after
            // the upgrade.
            var text = Brineria.Game.TextService.InventoryWindow.IncreaseCapacityLabel(model.Capacity,
                model.NextLevelCapacity);
            _.IncreaseCapacityLabel.SetText(text);

            // The cost list is refilled from upgradeCost on every SetData, so it follows the
            // current storage level.
            _.Items.SetData(model.upgradeCost);
        }

        /// <summary>
        /// Releases the cost item views along with the widget itself.
        /// </summary>
        public override void ReleaseResources() {
            base.ReleaseResources();

            _.Items.ReleaseResources();
        }

        #endregion

        #region Links

        public class Links : UILinksStore {
            public AnimatedButton IncreaseButton { get { return RequireLinks<AnimatedButton>("increase-button"); } }
            public GameEntityCountConstDataGroup Items { get { return RequireView<GameEntityCountConstDataGroup>("items"); } }
            public IUIText IncreaseCapacityLabel { get { return RequireCacheByObject<IUIText>("increase-capacity-label", UIFactory.GetTextFunc); } }
        }

        #endregion
    }
}
