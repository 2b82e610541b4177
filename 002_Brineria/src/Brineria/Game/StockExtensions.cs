/*
 * Extension shortcuts that turn deposit and withdraw calls into a single Transfer call on the
 * stock. For stocks taking direct quantities, Stock.IsDeposit or Stock.IsWithdraw first checks the
 * amount as a non-negative magnitude. Because of the &&, the stock is not called when that check
 * fails, and withdrawals pass the negated amount. Can* methods pass dryRun true so nothing
 * changes, while Deposit and Withdraw pass false. Whole-item stocks get a TransferType instead of
 * a quantity, and TransferExtensions turns GetStream's out parameter into a return value.
 */
namespace Brineria.Game
{
    /// <summary>
    /// Deposit and withdraw shortcuts for stocks accepting direct quantities.
    /// </summary>
    /// 
    public static class StockGateDirectExtensions
    {
        public static bool CanDeposit<T>(this IStockGateDirect<T> stock, T item, int quantity)
        {
            object error;
            // DEFAULT leaves overflow false, so the stock's capacity limit applies. On a Stock<T>,
            // a quantity of 0 passes both steps and returns true.
            return Stock.IsDeposit(quantity, out error) && stock.Transfer(item, quantity, TransferOptions.DEFAULT, out error, true);
        }

        public static bool CanDeposit<T>(this IStockGateDirect<T> stock, T item, int quantity, TransferOptions options)
        {
            object error;
            // With TransferOptions.OVERFLOW the capacity check in Stock<T>.Transfer is skipped.
            return Stock.IsDeposit(quantity, out error) && stock.Transfer(item, quantity, options, out error, true);
        }

        public static bool CanDeposit<T>(this IStockGateDirect<T> stock, T item, int quantity, out object error)
        {
            // If IsDeposit fails, error keeps its message; otherwise Transfer sets error.
            return Stock.IsDeposit(quantity, out error) && stock.Transfer(item, quantity, TransferOptions.DEFAULT, out error, true);
        }

        public static bool Deposit<T>(this IStockGateDirect<T> stock, T item, int quantity)
        {
            object error;
            // On a Stock<T>, a false result leaves the stock unchanged, since every failing check
            // there comes before the update.
            return Stock.IsDeposit(quantity, out error) && stock.Transfer(item, quantity, TransferOptions.DEFAULT, out error, false);
        }

        public static bool Deposit<T>(this IStockGateDirect<T> stock, T item, int quantity, TransferOptions options)
        {
            object error;
            // Same flow as above but with caller options, which can let the deposit exceed
            // capacity.
            return Stock.IsDeposit(quantity, out error) && stock.Transfer(item, quantity, options, out error, false);
        }

        public static bool Deposit<T>(this IStockGateDirect<T> stock, T item, int quantity, out object error)
        {
            return Stock.IsDeposit(quantity, out error) && stock.Transfer(item, quantity, TransferOptions.DEFAULT, out error, false);
        }

        public static bool CanWithdraw<T>(this IStockGateDirect<T> stock, T item, int quantity)
        {
            object error;
            // Example: on a Stock<T> holding 2 of an item, CanWithdraw(item, 3) passes IsWithdraw,
            // then Transfer(item, -3) fails because 2 < 3.
            return Stock.IsWithdraw(quantity, out error) && stock.Transfer(item, -quantity, TransferOptions.DEFAULT, out error, true);
        }

        public static bool CanWithdraw<T>(this IStockGateDirect<T> stock, T item, int quantity, TransferOptions options)
        {
            object error;
            return Stock.IsWithdraw(quantity, out error) && stock.Transfer(item, -quantity, options, out error, true);
        }

        public static bool CanWithdraw<T>(this IStockGateDirect<T> stock, T item, int quantity, out object error)
        {
            // error carries either IsWithdraw's message for a negative amount or the stock's
            // reason.
            return Stock.IsWithdraw(quantity, out error) && stock.Transfer(item, -quantity, TransferOptions.DEFAULT, out error, true);
        }

        public static bool Withdraw<T>(this IStockGateDirect<T> stock, T item, int quantity)
        {
            object error;
            // Negation happens only after IsWithdraw has confirmed the quantity is non-negative.
            return Stock.IsWithdraw(quantity, out error) && stock.Transfer(item, -quantity, TransferOptions.DEFAULT, out error, false);
        }

        /// <summary>
        /// This overload passes the options argument to the stock.
        /// </summary>
        public static bool Withdraw<T>(this IStockGateDirect<T> stock, T item, int quantity, TransferOptions options)
        {
            object error;
            // The options argument reaches the stock unchanged; only the quantity is negated.
            return Stock.IsWithdraw(quantity, out error) && stock.Transfer(item, -quantity, options, out error, false);
        }

        public static bool Withdraw<T>(this IStockGateDirect<T> stock, T item, int quantity, out object error)
        {
            return Stock.IsWithdraw(quantity, out error) && stock.Transfer(item, -quantity, TransferOptions.DEFAULT, out error, false);
        }
    }

    /// <summary>
    /// Deposit and withdraw shortcuts for stocks accepting whole items.
    /// </summary>
    /// 
    public static class StockGateExtensions
    {
        public static bool CanDeposit<T>(this IStockGate<T> stock, T item)
        {
            object error;
            // No quantity is checked here; the stock decides what a deposit of the whole item
            // means.
            return stock.Transfer(item, TransferType.Deposit, TransferOptions.DEFAULT, out error, true);
        }

        public static bool CanDeposit<T>(this IStockGate<T> stock, T item, TransferOptions options)
        {
            object error;
            return stock.Transfer(item, TransferType.Deposit, options, out error, true);
        }

        public static bool CanDeposit<T>(this IStockGate<T> stock, T item, out object error)
        {
            return stock.Transfer(item, TransferType.Deposit, TransferOptions.DEFAULT, out error, true);
        }

        public static bool Deposit<T>(this IStockGate<T> stock, T item)
        {
            // error is discarded; use the out overload to learn why a deposit failed.
            object error;
            return stock.Transfer(item, TransferType.Deposit, TransferOptions.DEFAULT, out error, false);
        }

        public static bool Deposit<T>(this IStockGate<T> stock, T item, TransferOptions options)
        {
            object error;
            return stock.Transfer(item, TransferType.Deposit, options, out error, false);
        }

        public static bool Deposit<T>(this IStockGate<T> stock, T item, out object error)
        {
            return stock.Transfer(item, TransferType.Deposit, TransferOptions.DEFAULT, out error, false);
        }

        public static bool CanWithdraw<T>(this IStockGate<T> stock, T item)
        {
            object error;
            // Same as CanDeposit but with TransferType.Withdraw; dryRun true leaves the stock as
            // it is.
            return stock.Transfer(item, TransferType.Withdraw, TransferOptions.DEFAULT, out error, true);
        }

        public static bool CanWithdraw<T>(this IStockGate<T> stock, T item, TransferOptions options)
        {
            object error;
            return stock.Transfer(item, TransferType.Withdraw, options, out error, true);
        }

        public static bool CanWithdraw<T>(this IStockGate<T> stock, T item, out object error)
        {
            return stock.Transfer(item, TransferType.Withdraw, TransferOptions.DEFAULT, out error, true);
        }

        public static bool Withdraw<T>(this IStockGate<T> stock, T item)
        {
            object error;
            // dryRun is false here, so the stock may change.
            return stock.Transfer(item, TransferType.Withdraw, TransferOptions.DEFAULT, out error, false);
        }

        /// <summary>
        /// This overload passes the options argument to the stock.
        /// </summary>
        public static bool Withdraw<T>(this IStockGate<T> stock, T item, TransferOptions options)
        {
            object error;
            return stock.Transfer(item, TransferType.Withdraw, options, out error, false);
        }

        public static bool Withdraw<T>(this IStockGate<T> stock, T item, out object error)
        {
            return stock.Transfer(item, TransferType.Withdraw, TransferOptions.DEFAULT, out error, false);
        }
    }

    /// <summary>
    /// Shortcuts for transfers.
    /// </summary>
    /// 
    public static class TransferExtensions
    {
        public static ITransferStream<T> GetStream<T>(this ITransfer<T> transfer)
        {
            ITransferStream<T> stream;
            // For a GameStockTransfer this is never null, because its GetStream falls back to a
            // shared empty stream. Disposing a returned pooled stream gives it back to the cache.
            transfer.GetStream(out stream);
            return stream;
        }
    }
}
