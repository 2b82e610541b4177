/*
 * Adds a discount badge to the HUD coins button. Whenever a discount starts, expires or completes,
 * or a tutorial completes, it rescans the active player's discounts. It then shows the icon of the
 * chosen discount, or hides the badge when none applies.
 */
using Brineria.Game;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using BRARIMEX.Utility;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class CoinsWidget : DestPointButtonLinks
    {
        public Image DiscountIcon {
            get { return this.GetComponentByObject<Image>( "discount-icon" ); }
        }


        public override void Initialize() {
            base.Initialize();
            Context.Game.Tie( PlayerDiscount.START, ResolveDiscountState );
            Context.Game.Tie( PlayerDiscount.EXPIRE, ResolveDiscountState );
            Context.Game.Tie( PlayerDiscount.DONE, ResolveDiscountState );
            EventDispatcherExtensions.Tie<CompleteTutorialEvent>( Context.Game, e => {
                ResolveDiscountState();
            } );

            // Runs once at startup so the badge matches discounts that exist before any event
            // fires.
            ResolveDiscountState();
        }

        public void ResolveDiscountState()
        {
            var discounts = GameService.ActivePlayer.Discounts.ActiveDiscounts;
            PlayerDiscount selected = null;

            // A Coins discount counts only with the LUCKY_AMULET_REWARD tag and always wins, with
            // the last such one in the list taking the slot. A LuckyAmulet discount is used only
            // while nothing is chosen yet, so the first one wins unless a tagged Coins discount
            // appears anywhere. Other types are ignored.
            foreach ( var disc in discounts ) {
                switch ( disc.Type ) {
                    case DiscountType.Coins: {
                        bool isLuckyAndSpell = TagUtility.HasTag( disc.Entity, GameTags.LUCKY_AMULET_REWARD );
                        if ( isLuckyAndSpell ) {
                            selected = disc;
                        }
                    }
                        break;
                    case DiscountType.LuckyAmulet: {
                        if ( selected == null ) {
                            selected = disc;
                        }
                    }
                        break;
                }
            }

            if ( selected != null ) {
                DiscountIcon.NextOverrideSprite( selected.Entity.icon );
            }
            DiscountIcon.Activate( selected != null );
        }
    }
}
