/*
 * Runs a list of added steps in the order they were added, as a Routine, taking one step per
 * DoMoveNext. Each step becomes the yielded current. A delegate step yields its return value, or
 * null for an Action. An added enumerator is yielded as itself, and the base Routine then pushes
 * it and runs it to its end before the next step. A FuncRoutineDelegate step repeats while it
 * returns true. Reset rewinds to the first step, and Clear also empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brineria
{
    public class MultiplyWork : Routine, IEnumerable
    {
        protected RoutineProxy proxy;

        protected LinkedListNode<object> nextNode;
        protected readonly LinkedList<object> functions;
        /// <summary>
        /// -1 means no step has finished yet, so each DoMoveNext re-reads the list head until the
        /// first step advances.
        /// </summary>
        protected int index = -1;

        public MultiplyWork()
        {
            functions = new LinkedList<object>();
        }

        public void Add(Action function)
        {
            functions.AddLast(function);
        }

        public void Add(Func<object> function)
        {
            functions.AddLast(function);
        }

        public void Add(FuncRoutineDelegate function)
        {
            functions.AddLast(function);
        }

        public void Add(IEnumerator work)
        {
            functions.AddLast(work);
        }

        public override void Reset()
        {
            index = -1;
            current = null;
            nextNode = null;
            SetState(RoutineState.Play);
        }

        public void Clear()
        {
            Reset();
            functions.Clear();
        }

        #region Enumerable

        /// <summary>
        /// Returning this, together with the Add overloads, lets the steps be listed with
        /// collection-initializer syntax.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this;
        }

        protected override object DoGetCurrent()
        {
            return current;
        }

        protected override bool DoMoveNext()
        {
            current = null;
            if (index < 0)
                nextNode = functions != null ? functions.First : null;

            if (nextNode == null)
                return false;

            // FuncRoutineDelegate is tested before Delegate because it is itself a delegate and
            // would otherwise go through InvokeDelegate. Returning true keeps the list on this
            // node.
            if (nextNode.Value is FuncRoutineDelegate)
            {
                // When the delegate returns false, the step still yields once with whatever it
                // wrote into current, and then the list advances.
                if ((nextNode.Value as FuncRoutineDelegate)(ref current))
                    return true;
            }
            else if (nextNode.Value is Delegate)
            {
                current = InvokeDelegate(nextNode.Value as Delegate);
            }
            else
            {
                current = nextNode.Value;
            }

            MoveNextNode();
            return true;
        }

        #endregion

        #region Utility

        /// <summary>
        /// Func&lt;object&gt; and Action are called directly. Any other delegate type goes through
        /// DynamicInvoke with no arguments.
        /// </summary>
        protected object InvokeDelegate(Delegate body)
        {
            if (body == null)
                return null;

            Func<object> func = body as Func<object>;
            if (func != null)
                return func();

            Action action = body as Action;
            if (action != null)
            {
                action();
                return null;
            }

            return body.DynamicInvoke();
        }

        bool MoveNextNode()
        {
            nextNode = nextNode.Next;
            ++index;
            return nextNode != null;
        }

        #endregion
    }
}
