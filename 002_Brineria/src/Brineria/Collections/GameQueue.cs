/*
 * Runs queued items one at a time from a priority queue, driven by Update each frame. Only the
 * head item is examined. Once it has waited its Delay and CanExecute allows, it is switched to
 * InAction and its Func is called. It then holds the head until Complete or Dispose marks it
 * Complete, after which the next Update dequeues it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Collections;
namespace Brineria.Collections
{
	public class GameQueue
	{
		protected PriorityQueue<GameQueueObject> priorityQueue;
        protected float idleTime;

        public GameQueue()
        {
            priorityQueue = new PriorityQueue<GameQueueObject>() { MinPriority = true };
        }

        public int Count { get { return priorityQueue.Count; } }

        public GameQueueObject Peek() { return priorityQueue.Peek(); }
        public void Enqueue(GameQueueObject value)
        {
            if(value == null) return;
            // Marks the item InQueue before insertion; Update only starts a head item in that
            // state.
            value.SetState(GameQueueObjectState.InQueue);
            priorityQueue.Enqueue(value);
        }

        public GameQueueObject Dequeue()
        {
            var value = priorityQueue.Dequeue();
            // Only an item still waiting is reset to None; Complete or InAction items keep their
            // state.
            if(value.State == GameQueueObjectState.InQueue) value.SetState(GameQueueObjectState.None);
            return value;
        }

        public void Update()
        {
            if(Count < 1) return;

            var item = priorityQueue.Peek();

            switch(item.State)
            {
                case GameQueueObjectState.InQueue:
                    // idleTime keeps growing while CanExecute says no. With Delay 0.5 at about 60
                    // frames per second, the head waits roughly 30 frames, and an item allowed
                    // later starts at once.
                    idleTime += UnityEngine.Time.deltaTime;
                    if(idleTime >= item.Delay && item.CanExecute())
                    {
                        item.SetState(GameQueueObjectState.InAction);
                        item.Execute(this);
                        idleTime = 0;
                    }
                    break;
                case GameQueueObjectState.InAction:
                    break;
                case GameQueueObjectState.None:
                case GameQueueObjectState.Complete:
                    // The next item is examined on the following frame, not this one.
                    Dequeue();
                    break;
            }
        }

        public BinaryHeap<GameQueueObject>.Enumerator GetEnumerator() { return priorityQueue.GetEnumerator();}
	}


    public class GameQueueObject : PriorityObject, IDisposable
    {
        protected float delay;
        protected object context;
        protected Action<GameQueueObject> func;
        protected GameQueueObjectState state;

        public GameQueueObject() { }

        public GameQueueObjectState State { get { return state; } }
        public float Delay { get { return delay; } set { delay = value; } }
        
        public virtual object Context { get { return context; } set { context = value;} }
        public GameQueue Queue { get; private set; }
        public Action<GameQueueObject> Func { get { return func; } set { func = value; } }

        public void Complete()
        {
            state = GameQueueObjectState.Complete;
        }

        /// <summary>
        /// Disposing completes the item, so the queue moves on.
        /// </summary>
        public void Dispose()
        {
            Complete();
        }

        public void Execute(GameQueue queue)
        {
            // An item without a Func completes at once, so it cannot hold the head.
            if(func == null)
            {
                Complete();
                return;
            }

            Queue = queue;
            try
            {
                func(this);
            }
            catch(Exception e)
            {
                
                // A throwing Func is logged and completed so the queue moves on.
                Debug.LogException(e);
                Complete();
            }
            finally
            {
                // Queue is set only for the synchronous call to Func; anything that completes the
                // item later sees null.
                Queue = null;
            }
        }

        public virtual bool CanExecute() { 
            return true; 
        }

        internal void SetState(GameQueueObjectState value) { 
            state = value; 
        }
    }

	public static class GameQueueExtensions
	{
		public static bool IsActiveOrInQueue(this GameQueueObjectState state)
        {
            return state == GameQueueObjectState.InQueue || state == GameQueueObjectState.InAction;
        }
        
        public static void TryComplete(this GameQueueObject queueObject)
        {
            if(queueObject != null)
                queueObject.Complete();
        }
	}
}
