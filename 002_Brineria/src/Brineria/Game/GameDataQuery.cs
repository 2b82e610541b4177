/*
 * Builds a filtered scan over game data. OfType and OfCollection register collections to read,
 * then Where, WithTag and WithoutTag add predicates that an item must pass. Execute walks each
 * registered collection in order, skips null items, tests the predicates in the order they were
 * added and appends the items that pass to a buffer. All sources must be registered before the
 * first predicate, because adding one afterwards throws. Batch runs several queries into one
 * shared buffer without removing duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Collections;
using Brineria.Data;
using Brineria.ResourceSystem;


namespace Brineria.Game
{
    public class GameDataQuery
    {
        /// <summary>
        /// Holds registered sources as plain objects; Execute reads only those that are IEnumerable
        /// and skips the rest.
        /// </summary>
        protected readonly DynamicArray<object> collections;
        protected readonly DynamicArray<object> predicates;

        private GameDataQuery()
        {
            collections = new DynamicArray<object>();
            predicates = new DynamicArray<object>();
        }

        public static GameDataQuery Create()
        {
            return new GameDataQuery();
        }

        /// <summary>
        /// Each query's results are appended after the previous query's, so an item matched by two
        /// queries appears twice.
        /// </summary>
        public static IList<object> Batch(IEnumerable<GameDataQuery> queries)
        {
            var buffer = new DynamicArray<object>();

            foreach (var item in queries)
            {
                item.Execute(buffer);
            }

            return buffer;
        }

        public static int Batch(IEnumerable<GameDataQuery> queries, ICollection<object> buffer)
        {
            int count = 0;

            foreach (var item in queries)
            {
                count += item.Execute(buffer);
            }

            return count;
        }

        public IList<object> Execute()
        {
            var buffer = new DynamicArray<object>();
            Execute(buffer);
            return buffer;
        }

        /// <summary>
        /// Appends rather than replaces, and returns how many items this call added: a buffer
        /// holding 3 items that ends with 8 returns 5.
        /// </summary>
        public int Execute(ICollection<object> buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            // A query with no registered sources throws here, including one whose OfType calls all
            // named types for which GameData.GetRepository returned null.
            if (collections.size < 1)
                throw new InvalidOperationException("No repositories");

            int oldCount = buffer.Count;

            int predicateCount = predicates != null ? predicates.size: 0;

            for (int i = 0; i < collections.size; i++)
            {
                var collection = collections.array[i] as IEnumerable;

                if (collection == null)
                    continue;

                var items = collection.GetEnumerator();

                while (items.MoveNext())
                {
                    var item = items.Current;
                    if(item == null)
                        continue;

                    bool valid = true;

                    // The loop stops at the first predicate that returns false, so later
                    // predicates never see items that an earlier one rejected.
                    for (int j = 0; valid && j < predicateCount; j++)
                    {
                        var predicate = predicates.array[j] as Predicate<object>;
                        valid = predicate(item);
                    }

                    if (valid)
                        buffer.Add(item);
                }
            }

            return buffer.Count - oldCount;
        }

        public GameDataQuery OfType(int entityType)
        {
            if (predicates.size > 0)
                throw new InvalidOperationException("Can't submit new type after 'Where' closure!");

            // A null repository is dropped silently; registering the same type twice adds it twice
            // and yields its items twice.
            var collection = GameData.GetRepository(entityType);

            if(collection != null)
                collections.Add(collection);

            return this;
        }

        /// <summary>
        /// Each type goes through the single-type overload, so the ordering check against Where
        /// applies to every element.
        /// </summary>
        public GameDataQuery OfType(params int[] entityTypes)
        {
            for (int i = 0, n = entityTypes.Length; i < n; i++)
            {
                OfType(entityTypes[i]);
            }
            return this;
        }

        public GameDataQuery OfCollection<T>(IEnumerable<T> collection)
        where T : IRequireResources
        {
            if (predicates.size > 0)
                throw new InvalidOperationException("Can't submit new type after 'Where' closure!");

            if (collection != null)
                collections.Add(collection);

            return this;
        }

        /// <summary>
        /// Execute combines successive predicates with AND; to express OR, put both conditions
        /// inside one predicate.
        /// </summary>
        public GameDataQuery Where(Predicate<object> predicate)
        {
            predicates.Add(predicate);
            return this;
        }

        /// <summary>
        /// Filter by tags. Mush contains all tags in set
        /// </summary>
        public GameDataQuery WithTag(params Tag[] tags)
        {
            return WithTag((ObjectWithTags)tags);
        }

        /// <summary>
        /// Filter by tags. Mush contains all tags in set
        /// </summary>
        public GameDataQuery WithTag(ObjectWithTags tags)
        {
            // Items that do not implement IObjectWithTags are rejected. For tags {a, b}, an item
            // tagged {a, b, c} passes and one tagged {a} does not.
            return Where(x =>
            {
                var tagged = x as IObjectWithTags;
                if (tagged == null)
                    return false;

                return tags.IsSubsetOf(tagged);
            });
        }

        /// <summary>
        /// Filter by tags. Mush NOT overlaps with any any tag in set
        /// </summary>
        public GameDataQuery WithoutTag(params Tag[] tags)
        {
            return WithoutTag((ObjectWithTags)tags);
        }

        /// <summary>
        /// Filter by tags. Mush NOT overlaps with any any tag in set
        /// </summary>
        public GameDataQuery WithoutTag(ObjectWithTags tags)
        {
            // Items without tags pass. For tags {a, b}, an item tagged {b, c} is rejected because
            // b overlaps, while one tagged {c} passes.
            return Where(x =>
            {
                var tagged = x as IObjectWithTags;
                if (tagged == null)
                    return true;

                return !tagged.Overlaps(tags);
            });
        }

    }
}
