/*
 * Accepts a special offer: the offer is both the deal and the context handed to the exchange
 * manager, which checks storage (overflow allowed) and whether the player can pay. Once those
 * checks pass, a loading overlay opens, the player service accepts the offer, and the overlay
 * closes whatever the outcome.
 */
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.Commands;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Commands
{
    public class AcceptSpecialOfferCommand : EventCommand<PlayerOffer>
    {
        static AcceptSpecialOfferCommand()
        {
            // Registers a parameterless constructor with the factory so the command can be created
            // by its type.
            BRARIMEX.Factory.Initialize(typeof(AcceptSpecialOfferCommand), () => new AcceptSpecialOfferCommand());
        }

        public override void Execute(IEvent evt, PlayerOffer offer)
        {
            // ResolveNew drops any exchanges still pending in the shared manager before resolving
            // this one.
            new Exchange<PlayerOffer>()
                .Deal(offer)
                .Context(offer)
                .AllowOverflow(true)
                .Success(CheckExchangeSuccess)
                .ResolveNew();
        }

        private void CheckExchangeSuccess(PlayerOffer offer)
        {
            ((IUIElement) WindowService.InGameLoading).Open(true);
            var ex = GameService.ActivePlayerService.AcceptSpecialOffer(offer);
            // Errors of type PaymentErorr are re-emitted on the game context as a
            // PaymentErrorEvent; Catch logs the failure together with the offer's entity ID.
            ex.Error<PaymentErorr>(e => Brineria.MVCS.Context.Game.Emit(new PaymentErrorEvent(){error = e}));
            ex.Catch(e => UnityEngine.Debug.LogError($"Can't accept offer with id: {offer.Entity.ID}, error: {e}"));
            ex.Always(() => ((IUIElement) WindowService.InGameLoading).Close(true));
        }
    }
}
