/*
 * Congratulation popup shown after a storage upgrade. RenderStatic sets the fixed OK label.
 * SetData writes the title and a description built from the old and new capacity. OK only hides
 * the popup.
 */
using Brineria.Game.UI.Data;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.Symbols;
using TMPro;

namespace Project.Game.UI.uGUI.Windows.Inventory.View {
    public class StorageCongratulationWidget : Brineria.Game.UI.View<StorageCongratulationWidget.Links>, Brineria.Game.UI.IStaticRenderer {
        protected override void OnInitialize() {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            // OK hides the popup without emitting any event, so the mediator is not notified.
            _.OkButton.SubscribeClick(() => { this.SetVisible(false); });
        }

        #region IRepaintable implementation

        public void RenderStatic() {
            _.OkButton.Label.SetText(Brineria.Game.TextService.InventoryWindow.CongratsPopupOkButton);
        }
        public void SetData(Brineria.Game.UI.Data.InventoryWindowData model) {
            _.HeaderText.SetText(Brineria.Game.TextService.InventoryWindow.CongratsPopupTitle);
            // Both capacities go to the formatter. For example, a step from 100 to 150 slots
            // passes PrevLevelCapacity 100 and Capacity 150.
            _.CongratsDescriptionText.SetText(Brineria.Game.TextService.InventoryWindow.CongratsPopupDescription(
                model.PrevLevelCapacity, model.Capacity));
        }
        #endregion

        #region Links

        public class Links : UILinksStore {
            public IUIText HeaderText { get { return RequireCacheByObject<IUIText>("header-text", UIFactory.GetTextFunc); } }
            public IUIText CongratsDescriptionText { get { return RequireCacheByObject<IUIText>("congrats-description-text", UIFactory.GetTextFunc); } }
            public AnimatedButton OkButton { get { return RequireLinks<AnimatedButton>("ok-button"); } }
        }

        #endregion
    }
}
