namespace Brineria.Game.IAP
{
    /// <summary>
    /// Result of a receipt check, passed to NotifyComplete by each platform verifier.
    /// </summary>
    public struct TransactionVerifyResult
    {
        /// <summary>
        /// Transaction result indicating if the receipt is confirmed as valid.
        /// </summary>
        public bool success;
        
        /// <summary>
        /// A result code indicating what issue occurred. A value of 0 indicates no
        /// issue with the receipt.
        /// </summary>
        public int code;
        
        /// <summary>
        /// A status message associated with the result code.
        /// </summary>
        public string name;
        
        /// <summary>
        /// An optional message which could contain potentially more detailed information
        /// on the error.
        /// </summary>
        public string message;
        
        /// <summary>
        /// The ID of the transaction on which the Verify was run.
        /// </summary>
        public string transactionID;

        #region object

        /// <summary>
        /// Used for logging; it contains every field.
        /// </summary>
        public override string ToString()
        {
            return $"Success: {success}, Name: {name}, Code: {code}, Message: {message}, TransactionID: {transactionID}";
        }

        #endregion
    }
}
