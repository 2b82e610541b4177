/*
 * Coroutine helpers that run an action once a condition holds, or after a delay, with null
 * callbacks allowed.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Brineria.Game {
	public class TimerHelpers {

        public static IEnumerator Wait( Func<bool> condition, Action callback )
        {
            return Wait(condition, callback, null);
        }

        public static IEnumerator Wait( Func<bool> condition, Action callback, float delay )
        {
            // A delay of zero or less becomes null, so the condition is polled on every yield.
            return Wait(condition, callback, delay > 0 ? new WaitForSeconds(delay) : null);
        }

        public static IEnumerator Wait( Func<bool> condition, Action callback, WaitForSeconds delay )
        {
            // The condition is checked before the first yield, so one already true invokes the
            // callback without waiting.
            while (!condition())
            {
                yield return delay;
            }

            if (callback != null) callback();
        }

        /// <summary>
        /// Invokes the callback after the given number of seconds.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="callback"></param>
        public static Routine Delay( float time, Action callback )
        {
            WaitForSeconds delay = null;
            // With a time of zero or less the instruction stays null, so the action runs after a
            // single yield.
            if (time > 0) delay = new WaitForSeconds(time);

            return DelayWork( delay, callback ).AsProxy();
        }

        private static IEnumerator DelayWork( YieldInstruction instruction, Action action )
        {
            yield return instruction;
            if( action != null ) action();
        }
	}
}
