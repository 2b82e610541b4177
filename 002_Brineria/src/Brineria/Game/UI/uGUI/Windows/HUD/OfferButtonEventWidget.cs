/*
 * Runs a HUD button that rotates through the player's active offers. Any offer event rebuilds the
 * list for this widget (bank offers or the rest, per Init) and then shows or hides the button.
 * While more than one offer is listed, a ten-second timer advances to the next one, playing hide
 * and then show. Temporal offers show a live countdown for adult players. A click either opens the
 * bank offers tab or emits the offer's show event, and SHOW and HIDE widget events are emitted as
 * the button appears or goes away.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Automation;
using UnityEngine;
using Promises;
using System;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.UI;
using actions = Brineria.Game.UIAction;

using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Game.UI.uGUI.Windows.Offers;
using Brineria.Game.UI.uGUI.Windows.HUD;
using Project.Game.UI.uGUI.Windows.HUD;
using Brineria.Game.UI.Symbols;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.HUD
{
    public class OfferButtonEventWidget : View<OfferButtonEventWidget.Links>, Project.Game.UI.uGUI.Windows.HUD.Events.IEventWidget
    {
        #region variables and propeties
        public const float SwitchTime = 10.0f;

        /// <summary>
        /// Kept between rebuilds so Show can tell a new offer from a repeated one; null means the
        /// widget is hidden.
        /// </summary>
        protected PlayerOffer selectedOffer;
        public int currentIndex = 0;
        protected bool isAdultPlayer = false;
        protected DynamicArray<PlayerOffer> offersToShow = new DynamicArray<PlayerOffer>();
        protected bool useBankOffers = false;

        /// <summary>
        /// The pending rotation timer. It is rejected whenever a new one starts or the widget
        /// hides, so an older timer does not also advance the index.
        /// </summary>
        public Promises.Deferred switchPromise;

        #endregion

        #region initialization

        protected override void OnInitialize()
        {

            base.OnInitialize();

            Brineria.UI.UILinks.InitLinks(_, gameObject);

            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, e => {
                ClickHandler();
            });

            _.Animator.TryInitialize();
            Context.Game.Tie( OfferEvent.ACTIVE, ResolveState );
            Context.Game.Tie( OfferEvent.INACTIVE, ResolveState );
            Context.Game.Tie( OfferEvent.BUY_SUCCESS, ResolveState );
            Context.Game.Tie( OfferEvent.EXPIRE, ResolveState );
        }

        /// <summary>
        /// Set this before the first offer event, since ResolveState reads it to choose which
        /// offers to list; returns this for chaining.
        /// </summary>
        public OfferButtonEventWidget Init( bool bankOffers )
        {
            useBankOffers = bankOffers;
            return this;
        }

        #endregion
        #region methods

        public void ResolveState()
        {
            var offers = GameService.ActivePlayer.Offers.ActiveOffers;

            offersToShow.Clear();

            // ONLY_IN_BANK offers never appear here. Of the rest, the bank widget keeps only
            // SHOW_IN_BANK offers and the other widget keeps only untagged ones, so each remaining
            // offer lands in exactly one of the two.
            offers.Filter(offersToShow, playerOffer => {
                
                if ( TagUtility.HasTag( playerOffer.Entity, GameTags.ONLY_IN_BANK ) )
                {
                    return false;
                }

                bool isBankTab = TagUtility.HasTag( playerOffer.Entity , GameTags.SHOW_IN_BANK );
                return useBankOffers ? isBankTab : false == isBankTab;
            } );

            var hasOffers = offersToShow.Count > 0;

            isAdultPlayer = GameService.ActivePlayer.Age == PlayerAge.Adult;


            // Each rebuild restarts the rotation at the first offer, which Show then compares with
            // the old selection.
            currentIndex = 0;

            if (hasOffers)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        private void ClickHandler()
        {
            if ( useBankOffers ) {
                WindowService.OpenBankWindow( BankWindow.BankTabId.Offers );
            } else {
                OfferEvent.SHOW_INVOKE.Emit( selectedOffer );
            }
        }
        private void Show()
        {
            // selectedOffer is kept from before the rebuild, so if the same offer comes back
            // first, it is not animated again.
            var prevSelected = selectedOffer;
            selectedOffer = offersToShow[ currentIndex ];
            var hasPrev = prevSelected != null;
            var isSwitch = selectedOffer != prevSelected;

            // With no previous offer the widget plays its full show animation. A different offer
            // plays hide first and then show. The same offer only restarts the rotation timer.
            if ( hasPrev )
            {
                if ( isSwitch )
                {
                    SwitchOffer( );
                }
                else
                {
                    if ( switchPromise != null )
                    {
                        switchPromise.RejectClear();
                    }

                    if ( offersToShow.Count > 1 )
                    {
                        switchPromise = ( Promises.Deferred )Promises.PromiseHelpers.Delay( SwitchTime );
                        switchPromise.Done( SwitchHandler );
                    }
                }
            }
            else
            {
                ShowOfferFirstTime();
            }

            // SHOW is emitted only while the view is not Active.
            if( !Active ) {
                Project.Game.UI.uGUI.Windows.HUD.Events.EventWidgetEvents.SHOW.Emit( this, Dispatcher );
            }
        }

        private void ShowOfferFirstTime()
        {
            UpdateOfferData();
            _.Animator.Play( "show" );

            if ( switchPromise != null)
            {
                switchPromise.RejectClear();
            }

            if ( offersToShow.Count > 1 )
            {
                switchPromise = ( Promises.Deferred )Promises.PromiseHelpers.Delay( SwitchTime );
                switchPromise.Done( SwitchHandler );
            }
        }

        /// <summary>
        /// Wraps the index, e.g. with 3 offers, index 2 goes to 3 and back to 0. The empty check
        /// covers a list cleared by Hide, so Show never indexes an empty list.
        /// </summary>
        private void SwitchHandler()
        {
            ++currentIndex;

            if (currentIndex >= offersToShow.Count)
            {
                currentIndex = 0;
            }

            if (offersToShow.Count == 0)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        /// <summary>
        /// The new offer's data and show animation follow 0.3 seconds after hide starts, so the
        /// label and icon change only after the hide has begun.
        /// </summary>
        private void SwitchOffer( )
        {
            _.Animator.Play( "hide" );
            Promises.PromiseHelpers.Delay( 0.3f ).Done( ShowOfferFirstTime );
        }

        private void UpdateOfferData( )
        {
            _.Label.SetText( TextService.GetText( selectedOffer.Entity.title ) );
            _.Icon.NextOverrideSprite( selectedOffer.Entity.image );

            // The countdown label appears only for a temporal offer and an adult player, the same
            // conditions under which LateUpdate fills it.
            _.Value.Activate( selectedOffer.IsTemporal() && isAdultPlayer );
        }

        /// <summary>
        /// Refreshes the countdown text every frame from the offer's cooldown timer. The three
        /// early returns mirror the visibility rule in UpdateOfferData.
        /// </summary>
        protected void LateUpdate( )
        {
            if ( selectedOffer == null )
            {
                return;
            }

            if ( false == selectedOffer.IsTemporal( ) )
            {
                return;
            }

            if ( false == isAdultPlayer )
            {
                return;
            }

            var expireTime = selectedOffer.CooldownTimer.TimeLeft;
            var formattedTime = TextService.Formatters.GetTimeLeft( expireTime, false );
            _.Value.SetText( formattedTime );
        }

        /// <summary>
        /// Clearing selectedOffer makes the next Show take the first-time path with the full show
        /// animation.
        /// </summary>
        private void  Hide()
        {
            selectedOffer = null;
            currentIndex = 0;
            offersToShow.Clear();

            if (switchPromise != null)
            {
                switchPromise.RejectClear();
            }

            _.Icon.ClearSprite();
            _.Animator.Play( "hidden" );

            Project.Game.UI.uGUI.Windows.HUD.Events.EventWidgetEvents.HIDE.Emit( this, Dispatcher );
        }

        #endregion




        /// <summary>
        /// Rewrites only the title of the current offer and does nothing while hidden.
        /// </summary>
        public void RenderStatic() {
            if ( selectedOffer != null ) {
                _.Label.SetText( TextService.GetText( selectedOffer.Entity.title ) );
            }
        }

        #region Nested Types

        public class Links : AnimatedButton
        {
            public Animator Animator {
                get { return this.GetComponentByObject<Animator>( "animator"); }
            }
        }


        #endregion
    }
}
