/*
 * Enabled face of a chest slot. It picks which action button is visible and what the open/claim
 * label says. It toggles between the default panel and the info panel. It also keeps the speedup
 * price and countdown text current while the chest is opening. UpdateState applies the data and
 * calls LateUpdate once, so the price and time appear immediately instead of on the next frame.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.Windows.TimeControl;
using Brineria.ResourceSystem;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows.Chests.Elements
{
    public class EnabledState : State<PlayerChest>
    {
        public readonly Links _ = new Links();
        
        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            _.InitLinks(gameObject);
            
            // The info button and the back button each show one of the two panels and hide the
            // other.
            _.DefaultState._.InfoButton.SubscribeClick(() =>
            {
                ResolveInfoState(true);
            });
            _.InfoState._.BackButton.SubscribeClick(() =>
            {
                ResolveInfoState(false);
            });
        }

        private void ResolveInfoState(bool isInfoState)
        {
            _.DefaultState.SetVisible(!isInfoState);
            _.InfoState.SetVisible(isInfoState);
        }

        public override void UpdateState()
        {
            // A locked chest hides both action buttons. For example, an unlocked chest that is
            // opening shows only speedup, and an unlocked chest that is not opening shows only
            // open/claim.
            var enabled = !Data.IsLocked();
            
            _.SpeedupButton.GameObject.SetActive(enabled && Data.IsOpening);
            _.OpenClaimButton.GameObject.SetActive(enabled && Data.IsOpening == false);

            if (Data.IsOpening == false)
            {
                // The open/claim label reads Open when the chest is ready and Launch otherwise.
                _.OpenClaimButton.Label.SetText(Data.IsReadyToOpen ? TextService.ChestsUI.OpenButton : TextService.ChestsUI.LaunchButton );
            }
            
            _.InfoState._.DescriptionText.SetText(TextService.ChestsUI.InfoDescription(Data.ChestEntity.slotsCount.max));
            _.DefaultState.Setup(Data);
            
            _.TitileText.SetText(Data.ChestEntity.Item.Localize());

            LateUpdate();
        }

        /// <summary>
        /// Unity also calls this each frame while the state is active. It does nothing unless the
        /// chest is opening; in that case it refreshes the coin cost of forcing the open and the
        /// remaining time.
        /// </summary>
        private void LateUpdate()
        {
            if (isActiveAndEnabled && Data != null && Data.IsOpening)
            {
                var price = Data.OpenTimer.GetCoinsPriceToForce();
                _.SpeedupButton.SetCoinsCost(price);
                _.DefaultState._.TimeText.SetText(TextService.Formatters.GetTimeLeft(Data.OpenTimer.TimeLeft));
            }
        }

        public class Links : UILinksStore
        {
            public IUIText TitileText => RequireCacheByObject<IUIText>("titile-text", UIFactory.GetTextFunc);
            public DefaultState DefaultState => RequireView<DefaultState>("default-state");
            public AnimatedButton OpenClaimButton => RequireLinks<AnimatedButton>("open-claim-button");
            public TimeControlView.RushButton SpeedupButton => RequireLinks<TimeControlView.RushButton>("speedup-button");
            public InfoState InfoState => RequireView<InfoState>("info-state");
        }
    }
}
