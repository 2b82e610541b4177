/*
 * Base class for objects that apply content configurations, given either as a text blob or as a
 * pack plus file path from ConfigurationFlow. With Deffered false, each UseConfig call applies at
 * once. With Deffered true, entries are queued and applied in arrival order when Complete is
 * called, and Complete then emits afterComplete. Every application goes through BeforeApply and
 * AfterApply. These fire beforeFirstApply the first time a config ID is applied and record the ID
 * in applyHistory. Subclasses supply the two ApplyConfig overloads and DeleteData.
 */
using System;
using Brineria.Game.DLC;
using Brineria.Game.Config;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.Game.ResourceSystem;
using BRARIMEX;

namespace Project.Game.Configuration
{
    public abstract class Configurator : IDisposable, IConfigurator
    {
        //---------------------------------------------------------------------
        // Types
        //---------------------------------------------------------------------

        protected struct QueueEntry
        {
            public ContentConfigID configID;
            public Culture         culture;
            public object          data; // either zipitem with pack/path or string blob

            /// <summary>
            /// Set only for pack entries; string entries keep the default.
            /// </summary>
            public AssetUri uri;

            public QueueEntry(ContentConfigID configID, Culture culture, string data)
            {
                this.configID = configID;
                this.culture  = culture;
                this.data     = data;
                this.uri      = default(AssetUri);
            }

            public QueueEntry(ContentConfigID configID, Culture culture, BinaryPack binaryPack, AssetUri uri)
            {
                this.configID = configID;
                this.culture  = culture;
                this.data     = binaryPack;
                this.uri      = uri;
            }
        }

        //---------------------------------------------------------------------
        // Fields
        //---------------------------------------------------------------------

        protected bool deffered;

        /// <summary>
        /// Holds pending entries in arrival order. It fills only while deffered is true and is
        /// emptied by ProcessQueue.
        /// </summary>
        protected ArraySize<QueueEntry> queue;
        /// <summary>
        /// Every applied ID is appended, duplicates included, so the list grows with each apply and
        /// IsFirstApply scans it linearly.
        /// </summary>
        protected ArraySize<ContentConfigID> applyHistory;

        protected Signal afterComplete;
        protected Signal<ContentConfigID> beforeFirstApply;

        //---------------------------------------------------------------------
        // Constructor
        //---------------------------------------------------------------------

        protected Configurator()
        {
        }

        //---------------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------------

        public event Action<ContentConfigID> BeforeFirstApply
        {
            add { beforeFirstApply += value; }
            remove { beforeFirstApply -= value; }
        }

        public bool Deffered
        {
            get { return deffered; }
            set { deffered = value; }
        }

        //---------------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------------

        public void UseConfig(ContentConfigID configID, Culture culture, string data)
        {
            // The flag is read on each call, so toggling Deffered partway through mixes immediate
            // and queued applications.
            if (deffered)
            {
                var entry = new QueueEntry(configID, culture, data);
                Arrays.Add(ref queue.array, ref queue.size, entry);
            }
            else
            {
                BeforeApply(configID);
                ApplyConfig(configID, culture, data);
                AfterApply(configID);
            }
        }

        public void UseConfig(ContentConfigID configID, Culture culture, BinaryPack binaryPack, AssetUri uri)
        {
            if (deffered)
            {
                var entry = new QueueEntry(configID, culture, binaryPack, uri);
                Arrays.Add(ref queue.array, ref queue.size, entry);
            }
            else
            {
                BeforeApply(configID);
                ApplyConfig(configID, culture, binaryPack, uri);
                AfterApply(configID);
            }
        }

        public abstract void DeleteData(ContentConfigID configID);

        public void Complete()
        {
            // The queue is drained only if Deffered is still true when Complete runs. Entries
            // queued before the flag was cleared stay in the queue.
            if (deffered) { ProcessQueue(); }
            SignalUtils.Emit(afterComplete);
        }

        public void Dispose()
        {
            Disposer.Dispose(afterComplete);
            Disposer.Dispose(beforeFirstApply);
        }

        //---------------------------------------------------------------------
        // Events
        //---------------------------------------------------------------------

        protected void ProcessQueue()
        {
            try
            {
                // A BinaryPack entry goes to the pack overload and a string entry to the text
                // overload. Anything else is dropped, including an entry queued with a null
                // string.
                for (int i = 0; i < queue.size; i++)
                {
                    var entry = queue.array[i];
                    if (entry.data is BinaryPack)
                    {
                        BeforeApply(entry.configID);
                        ApplyConfig(entry.configID, entry.culture, entry.data as BinaryPack, entry.uri);
                        AfterApply(entry.configID);
                    }
                    else if (entry.data is string)
                    {
                        BeforeApply(entry.configID);
                        ApplyConfig(entry.configID, entry.culture, entry.data as string);
                        AfterApply(entry.configID);
                    }
                    else
                    {
                        // drop
                    }
                }
            }
            finally
            {
                // The queue is cleared even when an apply throws, so entries after the failing one
                // are discarded and not retried.
                Arrays.Clear(queue.array, ref queue.size);
            }
        }

        private void BeforeApply(ContentConfigID configID)
        {
            // For example, if Decors is applied from a text source and later from a pack,
            // beforeFirstApply fires only before the first of the two.
            if (IsFirstApply(configID)) { SignalUtils.Emit(beforeFirstApply, configID); }
        }

        private void AfterApply(ContentConfigID configID)
        {
            Arrays.Add(ref applyHistory.array, ref applyHistory.size, configID);
        }

        private bool IsFirstApply(ContentConfigID configID)
        {
            for (int i = 0; i < applyHistory.size; i++)
            {
                if (applyHistory.array[i] == configID)
                {
                    return false;
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        // Virtuals
        //---------------------------------------------------------------------

        protected abstract void ApplyConfig(ContentConfigID configID, Culture culture, string data);
        protected abstract void ApplyConfig(ContentConfigID configID, Culture culture, BinaryPack binaryPack, AssetUri uri);
    }
}
