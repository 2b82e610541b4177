/*
 * Popup listing the items still needed for a storage upgrade, together with their coin price. Buy
 * emits BUY_MISSING_RESOUCES, which InventoryView forwards to the mediator for the purchase, and
 * then hides the popup; Cancel only hides it. Fixed texts come from RenderStatic, while the item
 * list and price come from SetData.
 */
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.Symbols;


namespace Project.Game.UI.uGUI.Windows.Inventory.View {
    public class StorageMissingResourcesWidget : Brineria.Game.UI.View<StorageMissingResourcesWidget.Links>, Brineria.Game.UI.IStaticRenderer {
        public IEventDispatcher mainDispatcher;

        protected override void OnInitialize() {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            _.CancelButton.SubscribeClick(() => { this.SetVisible(false); });
            _.BuyButton.SubscribeClick(() => {
                // Emit before hiding. The mediator does the buying; this widget only reports the
                // click.
                Dispatcher.EmitID(InventoryView.BUY_MISSING_RESOUCES);
                SetVisible(false);
            });
        }

        #region IRepaintable implementation

        public void RenderStatic() {
            _.RequredItemsTitleText.SetText(Brineria.Game.TextService.InventoryWindow.RequiredItemsPopupTitle);
            _.RequredItemsDescription.SetText(Brineria.Game.TextService.InventoryWindow.RequiredItemsPopupDescription);
            _.BuyButton.Label.SetText(Brineria.Game.TextService.InventoryWindow.RequiredItemsPopupBuyNowButton);
        }

        public void SetData(Brineria.Game.UI.Data.InventoryWindowData model) {
            // missingResources is the same set the purchase rewards, so the list matches what the
            // player receives.
            _.Items.SetData(model.missingResources);
            // Shows the same MissingResourcesCost that uGUIInventoryWindow charges in coins,
            // formatted as a number.
            _.BuyButton.Value.SetText(Brineria.Game.TextService.Formatters.Numeric(model.MissingResourcesCost));
        }

        #endregion

        #region Links

        public class Links : UILinksStore {


            public IUIText RequredItemsTitleText { get { return RequireCacheByObject<IUIText>("requred-items-title-text", UIFactory.GetTextFunc); } }
            public IUIText RequredItemsDescription { get { return RequireCacheByObject<IUIText>("requred-items-description", UIFactory.GetTextFunc); } }
            public GameEntityCountConstDataGroup Items { get { return RequireView<GameEntityCountConstDataGroup>("items"); } }
            public AnimatedButton BuyButton { get { return RequireLinks<AnimatedButton>("buy-button"); } }
            public AnimatedButton CancelButton { get { return RequireLinks<AnimatedButton>("cancel-button"); } }

            }

        #endregion
    }
}
