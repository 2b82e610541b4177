/*
 * Holds one store transaction's identifier, product, receipt, custom data and signature strings.
 * Serialize writes them under fixed keys and Deserialize reads the same keys back, so the object
 * round-trips through the pack serialization. The vault's VaultTransaction extends it with extra
 * flags.
 */
using BRARIMEX;
using BRARIMEX.Serialization;
using UnityEngine;
using IDeserializable = BRARIMEX.Serialization.IDeserializable;

namespace Brineria.Game.IAP
{
    /// <summary>
    /// Data object containing successful transaction results.
    /// </summary>
    public class StoreTransaction : IStoreTransaction
    {
        /// <summary>
        /// Protected so subclasses such as VaultTransaction can copy values straight into them.
        /// </summary>
        protected string id;
        protected string productID;
        protected string receipt;
        protected string data;
        protected string signature;

        /// <summary>
        /// Transaction unique identifier.
        /// </summary>
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public string ProductID
        {
            get { return productID; }
            set { productID = value; }
        }

        // Platform specific data
        public string Receipt
        {
            get { return receipt; }
            set { receipt = value; }
        }
        // Custom data
        public string Data
        {
            get { return data; }
            set { data = value; }
        }
        // Native signature for custom verification
        public string Signature
        {
            get { return signature; }
            set { signature = value; }
        }

        /// <summary>
        /// Keys here must match the ones Deserialize reads, or saved data comes back empty.
        /// </summary>
        public virtual void Serialize(IPackWriteOnly info, ISerializationContext context)
        {
            info["id"] = id;
            info["product_id"] = productID;
            info["receipt"] = receipt;
            info["data"] = data;
            info["signature"] = signature;
        }

        /// <summary>
        /// Virtual so subclasses can read extra keys after calling this base implementation.
        /// </summary>
        public virtual void Deserialize(IPackReadOnly info, ISerializationContext context)
        {
            info.Ref("id", ref id);
            info.Ref("product_id", ref productID);
            info.Ref("receipt", ref receipt);
            info.Ref("data", ref data);
            info.Ref("signature", ref signature);
        }
    }
}
