/*
 * Renders one chest slot, switching between an enabled and a disabled state view depending on
 * whether the slot has a chest. Clicks on the open/claim and speedup buttons are raised through
 * action fields, carrying the item's current data. SetData redraws the static button texts and
 * then picks the state.
 */
using System;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.ResourceSystem;
using Brineria.UI;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Chests.Elements
{
    public class ChestItemView : ItemRenderer<PlayerChest>, IStaticRenderer
    {
        public readonly Links _ = new Links();
        
        /// <summary>
        /// On Open Claim button click.
        /// </summary>
        public Action<PlayerChest> onOpenClicked;
        /// <summary>
        /// Raised with the item's current data when the speedup button is clicked.
        /// </summary>
        public Action<PlayerChest> onSpeedupClicked;
    
        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            _.InitLinks(gameObject);

            // A true key maps to the enabled state and a false key to the disabled state, matching
            // the data != null test in SetData.
            states.MapState(true, _.EnabledState);
            states.MapState(false, _.DisabledState);
            
            _.EnabledState._.OpenClaimButton.SubscribeClick(() =>
            {
                onOpenClicked(Data);
            });
            _.EnabledState._.SpeedupButton.SubscribeClick(() =>
            {
                onSpeedupClicked(Data);
            });
        }

        public override void SetData(PlayerChest data)
        {
            base.SetData(data);
            
            RenderStatic();
            
            // A null chest shows the disabled state, and any chest shows the enabled state with
            // the chest passed to it.
            states.SetState(data != null, data);
        }

        public void RenderStatic()
        {
            _.EnabledState._.SpeedupButton.Label.SetText(TextService.ChestsUI.OpenNowButton);
            _.EnabledState._.SpeedupButton.RushText.SetText(TextService.ChestsUI.Rush);
        }
        
        /// <summary>
        /// Holds the true/false state mapping used by SetData.
        /// </summary>
        protected DataViewCollection<PlayerChest> states = new DataViewCollection<PlayerChest>();
        
        public class Links : UILinksStore
        {
            public EnabledState EnabledState => RequireView<EnabledState>("enabled-state");
            public DisabledState DisabledState => RequireView<DisabledState>("disabled-state");
        }
    }
}
