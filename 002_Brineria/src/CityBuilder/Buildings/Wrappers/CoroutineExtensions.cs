/*
 * Combines several enumerator-based coroutines. GroupRunner steps them in lockstep inside one
 * enumerator, and WaitForAll wraps each one as a promise and yields until all of them complete.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Promises;
using BRARIMEX;

namespace CityBuilder.Buildings.Wrappers
{
    public static class CoroutineExtensions
    {
        /// <summary>
        /// Each round calls MoveNext on every enumerator, including finished ones, then yields one
        /// frame. The loop stops after a round in which none advanced, so one empty frame follows
        /// the last real step.
        /// </summary>
        public static IEnumerator GroupRunner(this IEnumerable<IEnumerator> coroutines) {
            var mEnumerators = coroutines as IList<IEnumerator> ?? coroutines.ToList();
            bool mMoveNext;
            do {
                mMoveNext = false;
                for (var mIndex = 0; mIndex < mEnumerators.Count; mIndex++) {
                    mMoveNext |= mEnumerators[mIndex].MoveNext();
                }
                yield return null;
            } while (mMoveNext);
        }

        public static IEnumerator WaitForAll(this List<IEnumerator> coroutines) {
            var coros = coroutines ?? coroutines.ToList();
            var promises = new List<IPromise>();
            for (var i = 0; i < coros.Count; i++)
                promises.Add(coros[i].AsPromise());

            // Once every promise settles, Tap clears the value WhenAll passes on, and Yield
            // exposes the chain as an enumerator.
            return PromiseHelpers.WhenAll(promises)
                .Tap(x => {
                    x.Clear();
                })
                .Yield();

        }

        /// <summary>
        /// Calls to PrintDebug are compiled away unless the DEBUG_FLOW symbol is defined.
        /// </summary>
        [Conditional("DEBUG_FLOW")]
        static void PrintDebug(string text)
        {
            UnityEngine.Debug.Log(text);
        }
    }
}
