/*
 * Static helpers for signed quantities: AsTransferType maps the sign to a transfer type, and the
 * two checks reject negative magnitudes, returning the message through error.
 */
namespace Brineria.Game {
    /// <summary>
    /// Expresses base functionality of stocks dedicated to count items of library fed to it.
    /// </summary>
    /// 
    public class Stock
    {


        // statics:

        public static TransferType AsTransferType(int quantity)
        {
            if (quantity > 0)
                return TransferType.Deposit;

            if (quantity < 0)
                return TransferType.Withdraw;

            // Zero yields default(TransferType).
            return default(TransferType);
        }

        public static bool IsWithdraw(int quantity, out object error)
        {
            // Callers pass a positive amount and negate it themselves, so a negative one is
            // refused here.
            if(quantity < 0)
            {
                error = "Can't withdraw negative value!";
                return false;
            }
            error = null;
            return true;
        }

        public static bool IsDeposit(int quantity, out object error)
        {
            if (quantity < 0)
            {
                error = "Can't deposit negative value!";
                return false;
            }
            error = null;
            return true;
        }
    }
}
