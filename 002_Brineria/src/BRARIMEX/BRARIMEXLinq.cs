/*
 * Extension methods that answer common questions about sequences: whether one is empty, how many
 * items it holds, its last item, its smallest or largest item or key, a sum, a random item, and a
 * best item by a caller's rule. The counting and last-item helpers first try a cheap route through
 * ICollection, ICollection<T> or IList<T>, and fall back to walking the enumerator. Every min and
 * max helper routes into GetByCompare, which keeps one running target and replaces it whenever a
 * later item wins the comparison. Min, max and SelectBest return a default value for an empty
 * sequence instead of throwing. Strategy lets the last-item helpers choose between a default value
 * and an InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace BRARIMEX
{
    /// <summary>
    /// LINQ extensions.
    /// </summary>
    public static class BRARIMEXLinq
    {
        #region Count

        /// <summary>
        /// Check if Enumerable is empty.
        /// </summary>
        public static bool IsEmpty(this IEnumerable source)
        {
            // A null source counts as empty, so callers need no separate null check.
            if (source == null)
            {
                return true;
            }
            // Collections answer from Count without creating an enumerator.
            if (source is ICollection)
            {
                return (source as ICollection).Count < 1;
            }

            // Other sequences are asked for at most one item, so a lazy sequence of a million
            // items stops after producing the first.
            var enumerator = source.GetEnumerator();
            // The non-generic IEnumerator does not itself implement IDisposable. The cast yields
            // null for enumerators that have nothing to release, and using skips disposal in that
            // case.
            using (enumerator as IDisposable)
            {
                return !enumerator.MoveNext();
            }
        }

        /// <summary>
        /// Get the count of the collection. Cast is used, avoiding the need for enumeration. NullReferenceException safe.
        /// </summary>
        public static int TryGetCount(this IEnumerable source)
        {
            // Null gives 0 here, while GetCount throws ArgumentNullException for the same input.
            return source == null ? 0 : source.DoGetCount();
        }

        /// <summary>
        /// Get the count of the collection. Cast is used, avoiding the need for enumeration. NullReferenceException safe.
        /// </summary>
        public static int TryGetCount<TSource>(this IEnumerable<TSource> source)
        {
            // Same null rule as the non-generic overload, but the generic DoGetCount also checks
            // ICollection<TSource>.
            return source == null ? 0 : source.DoGetCount();
        }

        /// <summary>
        /// Get the count of the collection. Cast is used, avoiding the need for enumeration.
        /// </summary>
        public static int GetCount(this IEnumerable source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            return source.DoGetCount();
        }

        /// <summary>
        /// Get the count of the collection. Cast is used, avoiding the need for enumeration.
        /// </summary>
        public static int GetCount<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            return source.DoGetCount();
        }

        /// <summary>
        /// Get the count of matching parameters.
        /// </summary>
        public static int GetCount<TSource>(this IEnumerable<TSource> source, Predicate<TSource> match)
        {
            // match is checked before source, so when both are null the exception names match.
            if (match == null)
            {
                throw new ArgumentNullException("match");
            }
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // Always enumerates every item, since a predicate count cannot come from Count.
            return source.DoGetCount(match);
        }

        /// <summary>
        /// Perform count. Cast is used, avoiding the need for enumeration.
        /// </summary>
        private static int DoGetCount(this IEnumerable source)
        {
            // Any ICollection, such as an array or ArrayList, answers in constant time.
            if (source is ICollection)
            {
                return (source as ICollection).Count;
            }

            // The fallback walks the whole sequence once, so a sequence that never ends never
            // returns.
            int count = 0;
            var enumerator = source.GetEnumerator();
            using (enumerator as IDisposable)
            {
                while (enumerator.MoveNext())
                {
                    ++count;
                }
                return count;
            }
        }

        /// <summary>
        /// Perform count. Cast is used, avoiding the need for enumeration.
        /// </summary>
        private static int DoGetCount<TSource>(this IEnumerable<TSource> source)
        {
            // Checked first because some generic collections, such as HashSet<T>, implement
            // ICollection<T> but not the non-generic ICollection.
            if (source is ICollection<TSource>)
            {
                return (source as ICollection<TSource>).Count;
            }

            // Covers sequences that implement only the non-generic interface.
            if (source is ICollection)
            {
                return (source as ICollection).Count;
            }

            int count = 0;
            // Generic enumerators are IDisposable, so the using block releases them even if
            // MoveNext throws.
            using (var enumerator = source.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts the items for which match returns true; the public callers have already rejected
        /// null arguments. For 1, 4, 6, 9 with x =&gt; x &gt; 5 the result is 2.
        /// </summary>
        private static int DoGetCount<TSource>(this IEnumerable<TSource> source, Predicate<TSource> match)
        {
            int count = 0;
            using (var enumerator = source.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (match(enumerator.Current))
                    {
                        ++count;
                    }                    
                }
            }
            return count;
        }

        #endregion

        #region Last

        /// <summary>
        /// Get the last or default element. DOES NOT work for IEnumerable!
        /// </summary>
        public static TSource GetLastOrDefault<TSource>(this IEnumerable<TSource> source)
        {
            // Strategy.Default turns an empty or null source into default(TSource): null for a
            // reference type, 0 for int.
            return source.GetLast(Strategy.Default);
        }

        /// <summary>
        /// Get the last or default element. DOES NOT work for IEnumerable!
        /// </summary>
        public static TSource GetLastorDefault<TSource>(this TSource[] source)
        {
            // An array argument binds to this overload, which reads the last slot directly.
            return source.GetLast(Strategy.Default);
        }

        /// <summary>
        /// Get the last element. DOES NOT work for IEnumerable!
        /// </summary>
        public static TSource GetLast<TSource>(this IEnumerable<TSource> source)
        {
            // Strategy.Throw makes a null or empty source raise InvalidOperationException.
            return source.GetLast(Strategy.Throw);
        }

        /// <summary>
        /// Get the last element. DOES NOT work for IEnumerable!
        /// </summary>
        public static TSource GetLast<TSource>(this TSource[] source)
        {
            return source.GetLast(Strategy.Throw);
        }

        /// <summary>
        /// Get the last element. DOES NOT work for IEnumerable!
        /// </summary>
        public static TSource GetLast<TSource>(this IEnumerable<TSource> source, Strategy strategy)
        {
            // A null source follows the strategy as if it were empty, so Strategy.Throw raises
            // InvalidOperationException here, not ArgumentNullException.
            if (source == null)
            {
                if (strategy == Strategy.Default)
                {
                    return default(TSource);
                }
                throw SourceEmpty();
            }

            // Indexed lists, including List<T>, skip enumeration and read index Count - 1; with 3
            // items that is index 2.
            IList<TSource> list = source as IList<TSource>;
            if (list != null)
            {
                if (list.Count > 0)
                {
                    return list[list.Count - 1];
                }
                else
                {
                    if (strategy == Strategy.Default)
                    {
                        return default(TSource);
                    }
                    throw SourceEmpty();
                }
            }

            // Other sequences are walked to the end, overwriting current at each step, so it holds
            // the final item when MoveNext returns false.
            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    TSource current;
                    do
                    {
                        current = enumerator.Current;
                    }
                    while (enumerator.MoveNext());

                    // Returning inside the using block still disposes the enumerator.
                    return current;
                }
            }

            // Reached only when the sequence produced no items.
            if (strategy == Strategy.Default)
            {
                return default(TSource);
            }
            throw SourceEmpty();
        }

        /// <summary>
        /// Get the last element. DOES NOT work for IEnumerable!
        /// </summary>
        public static TSource GetLast<TSource>(this TSource[] source, Strategy strategy)
        {
            // Both null and length 0 fall through to the strategy check.
            if (source != null && source.Length > 0)
            {
                return source[source.Length - 1];
            }

            if (strategy == Strategy.Default)
            {
                return default(TSource);
            }
            throw SourceEmpty();
        }
        #endregion

        #region Min\Max

        #region Min value

        /// <summary>
        /// Get the minimum value.
        /// </summary>
        public static T GetMin<T>(this IEnumerable<T> source)
        {
            // Comparer<T>.Default uses IComparable<T> or IComparable on T. With CompareType.Less
            // only a strictly smaller item replaces the target, so among equal minima the first is
            // kept. An empty source gives default(T), such as 0 for int, rather than an exception.
            return source.GetByCompare(Comparer<T>.Default, CompareType.Less);
        }

        /// <summary>
        /// Get the minimum value.
        /// </summary>
        public static T GetMin<T>(this IEnumerable<T> source, Comparer<T> comparer)
        {
            return source.GetByCompare(comparer, CompareType.Less);
        }

        /// <summary>
        /// Get the minimum value.
        /// </summary>
        public static T GetMin<T>(this IEnumerable<T> source, Comparison<T> comparer)
        {
            return source.GetByCompare(comparer, CompareType.Less);
        }

        /// <summary>
        /// Get the minimum value.
        /// </summary>
        public static TResult GetMin<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            // Returns the smallest selected key, not the element that produced it: for words
            // compared by length, the answer is a length such as 3.
            return source.GetByCompare(selector, Comparer<TResult>.Default, CompareType.Less);
        }

        /// <summary>
        /// Get the minimum value.
        /// </summary>
        public static TResult GetMin<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, Comparer<TResult> comparer)
        {
            return source.GetByCompare(selector, comparer, CompareType.Less);
        }

        /// <summary>
        /// Get the minimum value.
        /// </summary>
        public static TResult GetMin<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, Comparison<TResult> comparer)
        {
            return source.GetByCompare(selector, comparer, CompareType.Less);
        }
        #endregion

        #region Max value

        /// <summary>
        /// Get the maximum value.
        /// </summary>
        public static T GetMax<T>(this IEnumerable<T> source)
        {
            // CompareType.Greater replaces the target only with a strictly larger item, so the
            // first of equal maxima is kept.
            return source.GetByCompare(Comparer<T>.Default, CompareType.Greater);
        }

        /// <summary>
        /// Get the maximum value.
        /// </summary>
        public static T GetMax<T>(this IEnumerable<T> source, Comparer<T> comparer)
        {
            return source.GetByCompare(comparer, CompareType.Greater);
        }

        /// <summary>
        /// Get the maximum value.
        /// </summary>
        public static T GetMax<T>(this IEnumerable<T> source, Comparison<T> comparer)
        {
            return source.GetByCompare(comparer, CompareType.Greater);
        }

        /// <summary>
        /// Get the maximum value.
        /// </summary>
        public static TResult GetMax<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            // Returns the largest selected key rather than the element that produced it.
            return source.GetByCompare(selector, Comparer<TResult>.Default, CompareType.Greater);
        }

        /// <summary>
        /// Get the maximum value.
        /// </summary>
        public static TResult GetMax<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, Comparer<TResult> comparer)
        {
            return source.GetByCompare(selector, comparer, CompareType.Greater);
        }

        /// <summary>
        /// Get the maximum value.
        /// </summary>
        public static TResult GetMax<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, Comparison<TResult> comparer)
        {
            return source.GetByCompare(selector, comparer, CompareType.Greater);
        }

        #endregion

        #endregion

        #region Get-By-Compare

        #region Evenumerable

        /// <summary>
        /// Get item by compare type result. Supports: minimum and maximum.
        /// </summary>
        public static T GetByCompare<T>(this IEnumerable<T> source, Comparison<T> comparer, CompareType type)
        {
            // Keeps the first item as target and compares each later item against it as
            // comparer(item, target). The sign rule of the chosen CompareType decides whether the
            // item takes over.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            // The enumerator is read once, and the first MoveNext separates empty from non-empty
            // input.
            var iteratior = source.GetEnumerator();
            if (!iteratior.MoveNext())
            {
                // An empty source returns default(T) before type is examined, so an out-of-range
                // CompareType goes unreported for empty input.
                return default(T);
            }
            
            // target starts as the first item, so a single-item source returns that item whatever
            // the type.
            T item, target = iteratior.Current;
            switch (type)
            {
                // Strict test: for keys 2, 1, 1 the target becomes the first 1, and the second 1
                // does not replace it.
                case CompareType.Less:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer(item = iteratior.Current, target) < 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                // Non-strict test: equal items also replace the target, so for keys 2, 1, 1 the
                // second 1 wins. This matters when equal items are distinct objects.
                case CompareType.LessOrEqual:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer(item = iteratior.Current, target) <= 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                // The strict greater test keeps the earliest of equal maxima.
                case CompareType.Greater:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer(item = iteratior.Current, target) > 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                // The non-strict greater test moves the target to the latest of equal maxima.
                case CompareType.GreaterOrEqual:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer(item = iteratior.Current, target) >= 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                default:
                    // Any other CompareType value is rejected, but only after a non-empty source
                    // has been read.
                    throw new ArgumentOutOfRangeException("type", type, string.Empty);
            }
            return target;
        }

        /// <summary>
        /// Get item by compare type result. Supports: minimum and maximum.
        /// </summary>
        public static T GetByCompare<T>(this IEnumerable<T> source, IComparer<T> comparer, CompareType type)
        {
            // Same algorithm as the Comparison overload, calling comparer.Compare(item, target)
            // instead of a delegate.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            var iteratior = source.GetEnumerator();
            if (!iteratior.MoveNext())
            {
                return default(T);
            }

            T item, target = iteratior.Current;
            switch (type)
            {
                case CompareType.Less:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer.Compare(item = iteratior.Current, target) < 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                case CompareType.LessOrEqual:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer.Compare(item = iteratior.Current, target) <= 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                case CompareType.Greater:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer.Compare(item = iteratior.Current, target) > 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                case CompareType.GreaterOrEqual:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer.Compare(item = iteratior.Current, target) >= 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException("type", type, string.Empty);
            }
            return target;
        }

        /// <summary>
        /// Get item by compare type result. Supports: minimum and maximum.
        /// </summary>
        public static TResult GetByCompare<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, Comparison<TResult> comparer, CompareType type)
        {
            // selector is applied to every item, and the results, not the items, are compared and
            // returned.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            var iteratior = source.GetEnumerator();
            if (!iteratior.MoveNext())
            {
                return default(TResult);
            }

            // Each item's key is computed once per visit. For keys 4, 9, 2 under Greater, the
            // target goes 4, 9, 9 and 9 is returned.
            TResult item, target = selector(iteratior.Current);
            switch (type)
            {
                case CompareType.Less:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer(item = selector(iteratior.Current), target) < 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                case CompareType.LessOrEqual:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer(item = selector(iteratior.Current), target) <= 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                case CompareType.Greater:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer(item = selector(iteratior.Current), target) > 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                case CompareType.GreaterOrEqual:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer(item = selector(iteratior.Current), target) >= 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException("type", type, string.Empty);
            }
            return target;
        }

        /// <summary>
        /// Get item by compare type result. Supports: minimum and maximum.
        /// </summary>
        public static TResult GetByCompare<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, Comparer<TResult> comparer, CompareType type)
        {
            // Comparer<TResult> variant of the selector overload; it handles empty input and ties
            // the same way as the Comparison variant.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            var iteratior = source.GetEnumerator();
            if (!iteratior.MoveNext())
            {
                return default(TResult);
            }

            TResult item, target = selector(iteratior.Current);
            switch (type)
            {
                case CompareType.Less:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer.Compare(item = selector(iteratior.Current), target) < 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                case CompareType.LessOrEqual:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer.Compare(item = selector(iteratior.Current), target) <= 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                case CompareType.Greater:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer.Compare(item = selector(iteratior.Current), target) > 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                case CompareType.GreaterOrEqual:
                    {
                        while (iteratior.MoveNext())
                        {
                            if (comparer.Compare(item = selector(iteratior.Current), target) >= 0)
                            {
                                target = item;
                            }
                        }
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException("type", type, string.Empty);
            }
            return target;
        }

        #endregion

        #region Enumerator

        /// <summary>
        /// Get sum of ints
        /// </summary>
        public static int GetSum(this IEnumerator<int> source)
        {
            // Binds to the generic selector overload with an identity selector. The enumerator is
            // consumed from its current position, so an enumerator already moved past two items
            // sums only the rest.
            return source.GetSum(x => x);
        }

        /// <summary>
        /// Get sum of ints
        /// </summary>
        public static int GetSum<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
           
            // Creates a fresh enumerator, so the whole sequence is summed.
            return source.GetEnumerator().GetSum(selector);
        }

        /// <summary>
        /// Get sum of ints
        /// </summary>
        public static int GetSum<TSource>(this IEnumerator<TSource> source, Func<TSource, int> selector)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            // Integer addition wraps on overflow unless the code is compiled in a checked context,
            // so int.MaxValue plus 1 would give int.MinValue. An empty sequence sums to 0.
            int sum = 0;
            while (source.MoveNext())
            {
                sum += selector(source.Current);
            }
            return sum;
        }

        /// <summary>
        /// Get sum of floats
        /// </summary>
        public static float GetSum(this IEnumerator<float> source)
        {
            return source.GetSum(x => x);
        }

        /// <summary>
        /// Get sum of floats
        /// </summary>
        public static float GetSum<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.GetEnumerator().GetSum(selector);
        }

        /// <summary>
        /// Get sum of floats
        /// </summary>
        public static float GetSum<TSource>(this IEnumerator<TSource> source, Func<TSource, float> selector)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            // Float addition rounds at each step, so the result can depend on item order: adding 1
            // to 16777216f a million times leaves it unchanged.
            float sum = 0;
            while (source.MoveNext())
            {
                sum += selector(source.Current);
            }
            return sum;
        }
        #endregion

        #endregion

        /// <summary>
        /// Get random item from the collection.
        /// </summary>
        public static T GetRandom<T>(this IEnumerable<T> collection)
        {
            // Passes a null predicate, which the overload below treats as accepting every item.
            return collection.GetRandom(null);
        }

        /// <summary>
        /// Get random item from the collection.
        /// </summary>
        public static T GetRandom<T>(this IEnumerable<T> collection, Predicate<T> match)
        {
            // A null collection returns default(T) rather than throwing.
            if (collection == null)
            {
                return default(T);
            }

            // Lists are handed straight to ListExtensions.GetRandom without copying.
            if (collection is IList<T>)
            {
                return match != null ? ListExtensions.GetRandom(collection as IList<T>, match) : ListExtensions.GetRandom(collection as IList<T>);
            }

            // Other sequences are copied into a pooled list so the pick can use an index. When
            // match is given, only matching items are copied.
            var list = ListPool<T>.Lazy.Get();

            var iterator = collection.GetEnumerator();
            if (match != null)
            {
                while (iterator.MoveNext())
                {
                    if (match(iterator.Current))
                    {
                        list.Add(iterator.Current);
                    }
                }
            }
            else
            {
                while (iterator.MoveNext())
                {
                    list.Add(iterator.Current);
                }
            }

            // The result is read before the list goes back to the pool, because after Return the
            // list belongs to the pool.
            T result = ListExtensions.GetRandom<T>(list);
            ListPool<T>.Lazy.Return(list);

            return result;
        }

        /// <summary>
        /// Evaluate the best element from the enumerable. Compare is performed by the type .CompareTo(type)
        /// </summary>
        public static T SelectBest<T>(this IEnumerable<T> enumerable, Comparison<T> comparison, bool inverse = false)
        {
            // A null enumerable gives default(T) without calling comparison.
            return enumerable == null ? default(T) : SelectBest(enumerable.GetEnumerator(), comparison, inverse);
        }

        /// <summary>
        /// Evaluate the best element from the enumerable. Compare is performed by the type .CompareTo(type)
        /// </summary>
        public static T SelectBest<T>(IEnumerator<T> enumerator, Comparison<T> comparison, bool inverse = false)
        {
            // The enumerator is consumed from its current position. With no further item, the
            // result is default(T).
            if (!enumerator.MoveNext())
            {
                return default(T);
            }
            T result = enumerator.Current;
            while (enumerator.MoveNext())
            {
                // A comparison(result, current) below 0 means current wins, so
                // Comparer<int>.Default.Compare picks the maximum: for 3, 7, 5 the result goes 3,
                // 7, 7. Equal items keep the earlier one.
                int compareResult = comparison(result, enumerator.Current);
                if (inverse)
                {
                    // Negating the sign makes the same comparison pick the minimum, which for 3,
                    // 7, 5 is 3.
                    compareResult *= -1;
                }
                if (compareResult < 0)
                {
                    result = enumerator.Current;
                }
            }
            return result;
        }

        /// <summary>
        /// Evaluate the best element from the enumerable. Compare is performed by the type .CompareTo(type)
        /// </summary>
        public static T SelectBest<T>(IEnumerator<T> enumerator, Func<T, T, bool> compare, bool inverse = false)
        {
            if (!enumerator.MoveNext())
            {
                return default(T);
            }
            T result = enumerator.Current;
            while (enumerator.MoveNext())
            {
                // A compare(result, current) that returns true lets current take over, so (a, b)
                // => a < b chooses the maximum.
                bool compareResult = compare(result, enumerator.Current);
                if (inverse)
                {
                    // Negating the bool also flips ties. With (a, b) => a < b and inverse, current
                    // wins whenever it is less than or equal to result, so the minimum is found
                    // and the last of equal minima is kept.
                    compareResult = !compareResult;
                }
                if (compareResult)
                {
                    result = enumerator.Current;
                }
            }
            return result;
        }

        #region Private

        /// <summary>
        /// Builds a new exception on each call, for the Throw strategy of GetLast.
        /// </summary>
        private static InvalidOperationException SourceEmpty()
        {
            return new InvalidOperationException("Source collection does not contain elements!");
        }

        #endregion


        /// <summary>
        /// Chooses what GetLast does with a null or empty source.
        /// </summary>
        public enum Strategy : byte
        {
            /// <summary>
            /// Return default(TSource).
            /// </summary>
            Default,
            /// <summary>
            /// Raise InvalidOperationException through SourceEmpty.
            /// </summary>
            Throw
        }
    }
}
