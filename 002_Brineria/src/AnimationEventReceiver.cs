/*
 * Keeps two lists that OnAnimationEvent feeds. One-shot waiters come from Subscribe and are
 * removed once resolved; standing observers come from SubscribeMany and stay until disposed. For
 * each event the observers run first, then the waiters, and a matching event is wrapped into one
 * FakeAnimationEvent that all of them share. Update runs once per frame and resolves with null
 * every waiter whose deadline has passed. Get reuses the component already on the object or adds
 * one.
 */
using System.Collections.Generic;
using Promises;
using UnityEngine;

/// <summary>
/// Receives the animation events of its object's clips and settles the promises waiting for an
/// event's string parameter. A wait with a timeout resolves with null when no event came in time.
/// </summary>
public class AnimationEventReceiver : MonoBehaviour
{
    private class Waiter
    {
        public string name;
        public float deadline;
        public Deferred<FakeAnimationEvent> deferred;
    }

    private readonly List<Waiter> waiters = new List<Waiter>();
    private readonly List<AnimationEventObserver> observers = new List<AnimationEventObserver>();

    public static AnimationEventReceiver Get(GameObject gameObject)
    {
        var receiver = gameObject.GetComponent<AnimationEventReceiver>();
        return receiver != null ? receiver : gameObject.AddComponent<AnimationEventReceiver>();
    }

    public IPromise<FakeAnimationEvent> Subscribe(string name)
    {
        // An infinite timeout gives an infinite deadline, so Update never expires this waiter.
        return Subscribe(name, float.PositiveInfinity);
    }

    public IPromise<FakeAnimationEvent> Subscribe(string name, float timeout)
    {
        // Example: a timeout of 2 at Time.time 10 gives a deadline of 12, and the first Update
        // with Time.time at or past 12 resolves the promise with null.
        var waiter = new Waiter
        {
            name = name,
            deadline = Time.time + timeout,
            deferred = new Deferred<FakeAnimationEvent>(),
        };
        waiters.Add(waiter);
        return waiter.deferred;
    }

    public void SubscribeMany(AnimationEventObserver observer)
    {
        observers.Add(observer);
    }

    public void OnAnimationEvent(AnimationEvent animationEvent)
    {
        FakeAnimationEvent received = null;
        for (int i = 0; i < observers.Count; i++)
        {
            var observer = observers[i];
            if (observer.IsDisposed)
            {
                // Disposed observers are dropped only here, when an event arrives; the i-- keeps
                // the next item from being skipped.
                observers.RemoveAt(i--);
                continue;
            }
            if (observer.animationEventStringParameter != animationEvent.stringParameter)
                continue;
            // The wrapper is built at most once per event, and not at all when nothing matches.
            received = received ?? FakeAnimationEvent.FromEvent(animationEvent);
            if (observer.executor != null)
                observer.executor(received);
        }
        for (int i = 0; i < waiters.Count; i++)
        {
            var waiter = waiters[i];
            if (waiter.name != animationEvent.stringParameter)
                continue;
            received = received ?? FakeAnimationEvent.FromEvent(animationEvent);
            waiters.RemoveAt(i--);
            waiter.deferred.Resolve(received);
        }
    }

    private void Update()
    {
        for (int i = 0; i < waiters.Count; i++)
        {
            var waiter = waiters[i];
            if (Time.time < waiter.deadline)
                continue;
            waiters.RemoveAt(i--);
            waiter.deferred.Resolve(null);
        }
    }
}
