/*
 * Keeps transactions being processed in a JSON file under the app's persistent data path, so they
 * survive restarts. The constructor loads the file, and lookups go through VaultFile's ID search.
 * UpdateTransaction and RemoveTransaction edit the in-memory list and call SetDirty, which
 * rewrites the whole file when autosave is on. Each VaultTransaction adds consumed and rewarded
 * flags to the stored transaction fields.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;
using UnityEngine;

namespace Brineria.Game.IAP
{
    /// <summary>
    /// Data backup for transactions we're processing 
    /// </summary>
    public class StoreVault
    {
        /// <summary>
        /// Is enabled automatically writes data each time <see cref="SetDirty"/> is called.
        /// </summary>
        public bool autosave = true;

        /// <summary>
        /// Whether vault has external changes that  aren't saved to the disk yet.
        /// </summary>
        protected bool dirty;

        /// <summary>
        /// Full path of the JSON file, built from directory in the constructor.
        /// </summary>
        protected string filename;

        protected string directory;

        /// <summary>
        /// Data that represents our processing of transactions
        /// </summary>
        protected readonly VaultFile vault;

        public StoreVault()
        {
            vault = new VaultFile();
            directory = Application.persistentDataPath;
            filename = System.IO.Path.Combine(directory, "store-vault.json");
            // Loads at construction, so file read or parse errors surface from the constructor.
            Fetch();
        }
        
        /// <summary>
        /// Load vault data from the json
        /// </summary>
        public void Fetch()
        {
            // Reset first so a missing file leaves an empty vault; in that case dirty is left
            // unchanged.
            vault.Reset();

            if (!System.IO.File.Exists(filename))
                return;
            var json = System.IO.File.ReadAllText(filename);
            PackJson.Populate(json, vault);
            dirty = false;
        }

        /// <summary>
        /// Save vault data to the json.
        /// </summary>
        public void Save()
        {
            // Creates the folder if needed, then rewrites the entire vault each time.
            if (!System.IO.Directory.Exists(directory))
                System.IO.Directory.CreateDirectory(directory);
            string json = PackJson.ToJson(vault);
            System.IO.File.WriteAllText(filename, json);
            dirty = false;
        }

        /// <summary>
        /// Marks the vault instance as updated (and saves if autosave is enabled).
        /// </summary>
        public void SetDirty()
        {
            // With autosave on, every change writes the whole file; turning it off lets several
            // changes be saved with one Save call.
            dirty = true;
            if (autosave)
                Save();
        }

        /// <summary>
        /// Transactions we're currently interacting with.
        /// </summary>
        public VaultTransaction GetTransaction(string transactionID)
        {
            // An empty or null ID throws ArgumentNullException from IndexOfTransactionByID.
            var index = vault.IndexOfTransactionByID(transactionID);
            return index >= 0 ? vault.transactions[index] : null;
        }

        /// <summary>
        /// Upserts by transaction ID. An existing entry keeps its Consumed and Rewarded flags
        /// because Copy only overwrites the five strings; a new entry starts with both flags false.
        /// </summary>
        public VaultTransaction UpdateTransaction(IStoreTransaction value)
        {
            if (value == null) throw new ArgumentNullException("value");

            VaultTransaction transaction;
            var index = vault.IndexOfTransactionByID(value.ID);
            if (index >= 0)
            {
                transaction = vault.transactions[index];
                transaction.Copy(value);
            }
            else
            {
                transaction = new VaultTransaction(value);
                vault.transactions.Add(transaction);
            }
            SetDirty();
            return transaction;
        }

        /// <summary>
        /// Returns false without saving when no entry has this ID.
        /// </summary>
        public bool RemoveTransaction(string transactionID)
        {
            var index = vault.IndexOfTransactionByID(transactionID);
            if (index < 0)
                return false;
            vault.transactions.RemoveAt(index);
            SetDirty();
            return true;
        }

        /// <summary>
        /// Stored transaction with two extra flags, serialized after the base fields under their
        /// own keys.
        /// </summary>
        public class VaultTransaction : StoreTransaction, ICanCopy<IStoreTransaction>
        {
            protected bool consumed;
            protected bool rewarded;

            public VaultTransaction()
            { }

            public VaultTransaction(IStoreTransaction other)
            {
                Copy(other);
            }

            public bool Consumed
            {
                get { return consumed; }
                set { consumed = value; }
            }
            public bool Rewarded
            {
                get { return rewarded; }
                set { rewarded = value; }
            }

            /// <summary>
            /// Only the base strings are copied; the consumed and rewarded flags stay as they were.
            /// </summary>
            public void Copy(IStoreTransaction other)
            {
                id = other.ID;
                productID = other.ProductID;
                receipt = other.Receipt;
                data = other.Data;
                signature = other.Signature;
            }

            public override void Serialize(IPackWriteOnly info, ISerializationContext context)
            {
                base.Serialize(info, context);
                info["consumed"] = consumed;
                info["rewarded"] = rewarded;
            }
            public override void Deserialize(IPackReadOnly info, ISerializationContext context)
            {
                base.Deserialize(info, context);
                info.Ref("consumed", ref consumed);
                info.Ref("rewarded", ref rewarded);
            }
        }

        /// <summary>
        /// Data object for storing to <see cref="StoreVault"/>
        /// </summary>
        protected class VaultFile : IResetable, IDeserializable, ISerializeable
        {
            public readonly DynamicArray<VaultTransaction> transactions;

            public VaultFile()
            {
                transactions = new DynamicArray<VaultTransaction>();
            }

            /// <summary>
            /// Null or empty IDs throw instead of returning -1. Otherwise returns the first index
            /// whose ID matches exactly, or -1.
            /// </summary>
            public int IndexOfTransactionByID(string transactionID)
            {
                if (string.IsNullOrEmpty(transactionID))
                    throw new ArgumentNullException("transactionID");

                for (var i = 0; i < transactions.size; i++)
                {
                    if (transactions[i].ID != transactionID)
                        continue;
                    return i;
                }
                return -1;
            }

            #region ISerializeable

            public void Serialize(IPackWriteOnly info, ISerializationContext context)
            {
                info["transactions"] = context.SerializeList(transactions);
            }
            public void Deserialize(IPackReadOnly info, ISerializationContext context)
            {
                // Fetch calls Reset before this runs, so the list holds only what the file
                // contains.
                context.UnpackList(info["transactions"], transactions);
            }
            #endregion // ISeriazlieable

            #region IResetable

            public void Reset()
            {
                transactions.Clear();
            }
            #endregion // IResetable
        }
    }
}
