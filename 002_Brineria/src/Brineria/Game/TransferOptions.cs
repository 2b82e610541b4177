namespace Brineria.Game
{
    /// <summary>
    /// Represents transfer options.
    /// </summary>
    /// 
    public struct TransferOptions
    {
        /// <summary>
        /// When set, a deposit may push the total above capacity; shortage checks still apply.
        /// </summary>
        public bool overflow;

        /// <summary>
        /// Expresses default options for transaction.
        /// </summary>
        /// 
        public readonly static TransferOptions DEFAULT = default(TransferOptions);

        /// <summary>
        /// Expresses options that allows transaction to overflow stock capacity.
        /// </summary>
        /// 
        public readonly static TransferOptions OVERFLOW = new TransferOptions() { overflow = true };
    }
}
