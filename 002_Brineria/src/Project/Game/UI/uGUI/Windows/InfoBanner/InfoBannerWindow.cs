/*
 * Controls a promo banner. SetData stores the data and renders it, and while the banner is open a
 * ticket keeps all HUDs hidden. Each frame, a banner with a timer shows its time left and closes
 * itself once the timer is ready.
 */
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.UI;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.InfoBanner {
    public class InfoBannerWindow : Brineria.Game.UI.uGUI.Controllers.UIMediator<InfoBannerView> {
        protected InfoBannerData bannerData;
        public Brineria.Tickets.Ticket.Lazy NotVisibleHud = Brineria.Game.GameTickets.NotVisibleAllHUDs.GetLazy();

        #region Life

        protected override void OnInitialize() {
            base.OnInitialize();
            view.@_.ActionButton.SubscribeClick(ButtonClickHandler);
            view.Dispatcher.Tie(Brineria.Game.UIEvents.CLOSE, CloseHandler);
        }

        private void ButtonClickHandler() {
            CloseHandler();
            if (bannerData.onButtonClick != null)
                bannerData.onButtonClick();
        }

        private void CloseHandler() {
            this.Close();
        }

        #endregion

        #region State

        protected override void OnOpened() {
            base.OnOpened();
            NotVisibleHud.IsActive = true;
        }

        protected override void OnClosed() {
            base.OnClosed();
            NotVisibleHud.IsActive = false;
            bannerData = null;
        }

        #endregion

        public InfoBannerWindow SetData(InfoBannerData data) {
            // Initialize runs first so the view is set up before Render uses it.
            Initialize();
            bannerData = data;
            view.Render(data);
            return this;
        }

        protected override void LateUpdate() {
            base.LateUpdate();
            // A banner with no data or no timer stays until it is closed by a click.
            if (bannerData == null) return;
            if (bannerData.timer == null) return;
            if (bannerData.timer.IsReadyView)
                CloseHandler();
            else
                view.UpdateTime(bannerData.timer.TimeLeft);
        }
    }
}
