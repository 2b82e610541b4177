/*
 * Builds a list of item transfers, each a GameTransferLink with a subject and a signed quantity,
 * and hands it out through pooled streams. Price adds a negative quantity for the main player and
 * Reward adds a non-negative one; GetPrice and GetReward later split the list back by sign.
 * GetStream returns a Stream from a static cache that reads the live item array by index up to its
 * size. Disposing the stream returns it to that cache.
 */
using System.Collections;
using System.Collections.Generic;

using BRARIMEX.Collections;
using BRARIMEX.IO;

namespace Brineria.Game
{
    /// <summary>
    /// Represents transfer request and stream of game items transfers.
    /// </summary>
    /// 
    public class GameStockTransfer :
        System.IDisposable,
        ITransfer<GameEntityCount>,
        ITransfer<GameEntityTransfer>
    {
        /// <summary>
        /// Stream of items transfers.
        /// </summary>
        /// 
        public sealed class Stream :
            System.IDisposable,
            ITransferStream<GameEntityCount>,
            ITransferStream<GameEntityTransfer>
        {
            /// <summary>
            /// Static pool shared by every transfer; Stream.Dispose pushes reusable streams here
            /// and Get pops them.
            /// </summary>
            static readonly System.Collections.Stack cache = new System.Collections.Stack();

            /// <summary>
            /// Returned for a null or empty source; its _source stays null so MoveNext is always
            /// false, and it is never cached because _reusable stays false.
            /// </summary>
            static readonly Stream empty = new Stream();


            int _index = 0;
            bool _reusable = false;

            TransferOptions _options;

            GameStockTransfer _source;


            /// <summary>
            /// Gets stream over items of given transfer, reusing cached streams.
            /// </summary>
            /// 
            public static Stream Get(GameStockTransfer source)
            {
                if (source == null || source.items == null)
                    return empty;

                if (source.items.size < 1)
                    return empty;

                Stream stream;

                if (cache.Count < 1)
                    stream = new Stream();
                else
                    stream = cache.Pop() as Stream;

                stream._source = source;
                // TransferOptions is a struct, so later WithTransferOptions calls do not change
                // this stream's options.
                stream._options = source.options;
                stream._reusable = true;
                // Starts one before the first entry so the first MoveNext moves to index 0.
                stream._index = -1;

                return stream;
            }

            /// <summary>
            /// Gets transfer options affect whole transfer.
            /// </summary>
            /// 
            public TransferOptions Options
            { get { return _options; } }

            public bool Next(out GameEntityTransfer item)
            {
                if (MoveNext())
                {
                    // The link's subject becomes the actor; the GameEntityCount overload below
                    // drops it.
                    var link = _source.items.array[_index];
                    var transfer = link.transfer;

                    item = new GameEntityTransfer
                    {
                        actor = link.subject,
                        item = new GameEntityCount(transfer.entity, transfer.quanity)
                    };
                    return true;

                }
                item = new GameEntityTransfer();
                return false;
            }

            public bool Next(out GameEntityCount item)
            {
                if (MoveNext())
                {
                        var transfer = _source.items.array[_index].transfer;

                    item = new GameEntityCount(transfer.entity, transfer.quanity);
                    return true;
                }
                item = new GameEntityCount();
                return false;
            }


            public bool MoveNext()
            {
                // Compared against the current size, so links enqueued after Get are still read.
                return
                    _source != null &&
                    _source.items != null &&
                    ++_index < _source.items.size;
            }

            public void Dispose()
            {
                _index = -1;

                if (_reusable)
                    cache.Push(this);

                // Cleared after pushing so a second Dispose does not put the same stream in the
                // cache twice.
                _reusable = false;
            }
        }


        protected TransferOptions options;
        protected DynamicArray<GameTransferLink> items;


        // constructors:

        public GameStockTransfer()
        {
        }


        /// <summary>
        /// Gets new instance of game stock transfer.
        /// </summary>
        /// 
        public static GameStockTransfer Get()
        {
            return new GameStockTransfer();
        }


        // queries:

        protected DynamicArray<GameTransferLink> LazyItems
        {
            get
            {
                if (items != null)
                    return items;

                // Created on the first enqueue, and again after Dispose has set items to null.
                return items = DynamicArray<GameTransferLink>.Get();
            }
        }


        public TransferOptions Options
        { get { return options; } }


        public GameStockTransfer WithTransferOptions(TransferOptions value)
        {
            options = value;
            return this;
        }

        public GameStockTransfer Enqueue(GameTransferLink item)
        {
            LazyItems.Add(item);
            return this;
        }

        public GameStockTransfer Enqueue(IList<GameTransferLink> collection)
        {
            LazyItems.AddRange(collection);
            return this;
        }

        public GameStockTransfer Enqueue(GameTransferLink[] collection)
        {
            LazyItems.AddRange(collection);
            return this;
        }

        public GameStockTransfer Price(GameEntityCount item)
        {
            if (item.count < 0)
            {
                System.Console.Error.WriteLine("Price of item is negative!" + item);
                return this;
            }
            // Example: Price(5 of an entity) stores a link to the main player with quantity -5 and
            // Game genesis. Negative counts are only logged; zero is kept.
            LazyItems.Add(GameTransferLink.Create(GameEntityTransfer.MainPlayer, new GameEntityCount(item.entity, -item.count), GameTransferGenesis.Game));
            return this;
        }


        public GameStockTransfer Reward(GameEntityTransfer transfer)
        {
            if (transfer.item.count < 0)
            {
                System.Console.Error.WriteLine("Reward item count is negative!" + transfer);
                return this;
            }
            // Keeps the given actor as subject, unlike the GameEntityCount overload, which uses
            // the main player.
            LazyItems.Add(GameTransferLink.Create(transfer.actor, transfer.item, GameTransferGenesis.Game));
            return this;
        }


        // commands:

        public GameStockTransfer Reward(GameEntityCount item)
        {
            if(item.count < 0)
            {
                System.Console.Error.WriteLine("Reward item count is negative!" + item);
                return this;
            }
            LazyItems.Add(GameTransferLink.Create(GameEntityTransfer.MainPlayer, item, GameTransferGenesis.Game));
            return this;
        }

        public void GetStream(out ITransferStream<GameEntityCount> stream)
        {
            stream = Stream.Get(this);
            return;
        }

        public void GetStream(out ITransferStream<GameEntityTransfer> stream)
        {
            stream = Stream.Get(this);
            return;
        }

        public void Dispose()
        {
            options = default(TransferOptions);

            if (items != null)
            {
                // Disposes the array, then drops the reference so a later enqueue starts a new
                // one.
                items.Dispose();
            }
            items = null;
            return;
        }


        public void Price(IList<GameEntityCount> buffer)
        {
            // Each entry goes through the single-item Price, so negative entries are logged and
            // skipped one by one.
            for (int i = 0, n = buffer.Count; i < n; ++i)
                Price(buffer[i]);
        }

        public void Reward(IList<GameEntityTransfer> buffer)
        {
            for (int i = 0, n = buffer.Count; i < n; ++i)
                Reward(buffer[i]);
        }

        public void Reward(IList<GameEntityCount> buffer)
        {
            for (int i = 0, n = buffer.Count; i < n; ++i)
                Reward(buffer[i]);
        }

        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
            GetPrice((IList<GameEntityCount>)buffer);
        }

        public void GetPrice(IList<GameEntityCount> buffer)
        {
            // With no list yet there is nothing to add, and the buffer is left unchanged.
            if (items == null)
                return;

            for (int i = 0; i < items.size; ++i)
            {
                var transfer = items.array[i].transfer;

                if (transfer.quanity >= 0)
                    continue;

                // The sign is flipped back, so a stored -5 is reported as 5.
                buffer.Add(new GameEntityCount(transfer.entity, - transfer.quanity));
            }
        }

        public void GetReward(DynamicArray<GameEntityTransfer> buffer)
        {
            GetReward((IList<GameEntityTransfer>)buffer);
        }

        public void GetReward(IList<GameEntityTransfer> buffer)
        {
            if (items == null)
                return;

            for (int i = 0; i < items.size; ++i)
            {
                var link = items.array[i];
                var transfer = link.transfer;

                // Zero quantities pass this test, so a zero price or reward is reported here
                // rather than by GetPrice.
                if (transfer.quanity < 0)
                    continue;

                buffer.Add(new GameEntityTransfer
                {
                    actor = link.subject,
                    item = new GameEntityCount(transfer.entity, transfer.quanity)
                });
            }
        }
    }
}
