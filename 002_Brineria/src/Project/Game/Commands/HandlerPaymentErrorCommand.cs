/*
 * Turns a payment error into an info dialog: NoInternet gets the no-internet title and text, every
 * other error the generic purchase-failed texts. The dialog is shown with a close button and
 * brought to front.
 */
using Brineria.Game;
using Brineria.MVCS;
using Brineria.UI;

namespace Project.Game.Commands
{
    public class HandlerPaymentErrorCommand : EventCommand<PaymentErrorEvent>
    {
        static HandlerPaymentErrorCommand()
        {
            BRARIMEX.Factory.Initialize(typeof(HandlerPaymentErrorCommand), () => new HandlerPaymentErrorCommand());
        }

        public override void Execute(IEvent e, PaymentErrorEvent data)
        {
            string titleText;
            string text;
            // The default branch covers every value other than NoInternet, so new error kinds show
            // the purchase-failed texts.
            switch (data.error)
            {
                case PaymentErorr.NoInternet:
                    titleText = TextService.IAPWindows.NoInternetTitle;
                    text = TextService.IAPWindows.NoInternetDescription;
                    break;
                default:
                    titleText = TextService.IAPWindows.PurchaseFailedTitle;
                    text = TextService.IAPWindows.PurchaseFailedDescription;
                    break;
            }
            WindowService.InfoDialogWindow.SetTexts(titleText, text)
                .SetButton(Brineria.Game.UI.uGUI.Windows.ButtonType.Close, null, null)
                .Open(true)
                .ToFront();
        }
    }
}
