/*
 * Renders an info banner from InfoBannerData: a title, an optional countdown, an optional action
 * button, a banner image and an optional promo label. It calls NotifyClose when the X button is
 * clicked. The countdown text is set separately through UpdateTime.
 */
using Brineria.Game;
using Brineria.Game.Events;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine.UI;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.InfoBanner
{
    public class InfoBannerView : Brineria.Game.UI.View<InfoBannerView.Links>
    {
        protected override void OnInitialize()
        {
            base.OnInitialize();

            _.XButton.SubscribeClick( NotifyClose );

        }

        public void UpdateTime( int timeLeft )
        {
            _.TimeWidget.Value.SetText( TextService.Formatters.GetShortFullTime( timeLeft ) );
        }

        /// <summary>
        /// The time widget appears only when data.timer is set. The action button and promo widget
        /// hide when their label is null or empty, though their text is still written first.
        /// </summary>
        public void Render( InfoBannerData data )
        {
            _.TitleLabel.SetText( data.title );
            _.TimeWidget.SetVisible( data.timer != null );
            _.ActionButton.Label.SetText( data.buttonLabel );
            _.ActionButton.SetVisible( !data.buttonLabel.IsNullOrEmpty() );
            _.BannerIcon.NextOverrideSprite( data.banner );
            _.PromoWidget.Label.SetText( data.promoLabel );
            _.PromoWidget.SetVisible( !data.promoLabel.IsNullOrEmpty() );
        }

        #region Nested Types

        public class Links : UILinksStore
        {
            /// <summary>
            /// Each link is resolved by its child object's name; the title goes through
            /// RequireCacheByObject with UIFactory.GetTextFunc.
            /// </summary>
            public IUIText TitleLabel
            {
                get { return RequireCacheByObject<IUIText>( "title-label", UIFactory.GetTextFunc ); }
            }

            public ColorBurnButton XButton 
            {
                get { return RequireLinks< ColorBurnButton > ( "x-button" ); }
            }

            public ButtonLinks TimeWidget
            {
                get { return RequireLinks< ButtonLinks >( "time-widget" ); }
            }

            public ImageQuick BannerIcon
            {
                get { return this.GetComponentByObject<ImageQuick>( "banner-icon" ); }
            }

            public ColorBurnButton ActionButton 
            {
                get { return RequireLinks< ColorBurnButton > ( "action-button" ); }
            }

            public ButtonLinks PromoWidget 
            {
                get { return RequireLinks< ButtonLinks > ( "promo-widget" ); }
            }

        }
        #endregion
    }
}
