/*
 * Runs timed callbacks for promises on one thread. ResolveAt and Delay queue an item with a
 * Stopwatch deadline. Each Tick re-sorts the queue if it changed, then invokes every item whose
 * deadline has passed. The queue is kept in descending deadline order, so due items sit at its end
 * and are popped from there. Each item carries a cached invoker that resolves its target only
 * while it is still pending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BRARIMEX
{
	public class PromiseProcess : IProcess
	{
		/// <summary>
		/// There is one instance per thread: Current creates it on first use on that thread and
		/// passes it to Process.Current.AttachProcess.
		/// </summary>
		[ThreadStatic]
		protected static PromiseProcess current;
		protected bool isDirtyByTime;
		protected ArraySize<ExecuteByTime> queueByTime;

		public PromiseProcess()
		{
			queueByTime = new ArraySize<ExecuteByTime>() { array = new ExecuteByTime[32] };
		}

		public static PromiseProcess Current
		{
			get
			{
				if (current != null) return current;
				current = new PromiseProcess();
				Process.Current.AttachProcess(current);
				return current;
			}
		}

		public void Tick()
		{
			var ticks = Stopwatch.GetTimestamp();

			if (isDirtyByTime)
			{
				isDirtyByTime = false;
				Array.Sort(queueByTime.array, 0, queueByTime.size, SortByTime.Default);
			}

			var array = queueByTime.array;
			// Walks from the end, where the earliest deadline lies, and stops at the first item
			// that is not yet due.
			for (var i = queueByTime.size - 1; i >= 0; i--)
			{
				var item = array[i];
				if (item.ticks > ticks) break;
				// Move the last item into this slot and shrink before invoking, so an item a callback
				// queued stays in range. A new item is sorted in on the next Tick, since adding sets
				// isDirtyByTime again.
				queueByTime.array[i] = queueByTime.array[--queueByTime.size];
				queueByTime.array[queueByTime.size] = new ExecuteByTime();
				item.invoker.Invoke(item.instance, item.param);
			}
		}

		public void Delay(IResolvable resolvable, int ms)
		{
			Delay(resolvable, TimeSpan.FromMilliseconds(ms));
		}

		public void Delay(IResolvable resolvable, TimeSpan delay)
		{
			var ticks = Stopwatch.GetTimestamp();
			// Converts TimeSpan ticks (10,000,000 per second) to Stopwatch ticks. For example, 250
			// ms is 2,500,000 TimeSpan ticks, which becomes 250,000,000 with a Stopwatch.Frequency
			// of 1,000,000,000.
			var next = ticks + delay.Ticks * Stopwatch.Frequency / TimeSpan.TicksPerSecond;
			ResolveAt(next, resolvable);
		}

		/// <summary>
		/// ticks is an absolute Stopwatch timestamp, and the item's param stays null. A deadline
		/// already in the past fires on the next Tick.
		/// </summary>
		public void ResolveAt(long ticks, IResolvable resolvable)
		{
			var item = new ExecuteByTime()
			{
				ticks = ticks,
				instance = resolvable,
				invoker = Invokers.Resolvable()
			};
			isDirtyByTime = true;
			Arrays.Add(ref queueByTime.array, ref queueByTime.size, item);
		}

		protected static class Invokers
		{
			/// <summary>
			/// Keyed by reference on the interface type. If two threads miss at once, each builds a
			/// delegate and the later store wins.
			/// </summary>
			private static readonly Dictionary<Type, Invoker> invocations = new Dictionary<Type, Invoker>(ReferenceEquality<Type>.Default);

			public static Invoker Resolvable()
			{
				Invoker existing;
				var type = typeof(IResolvable);
				lock (invocations) if (invocations.TryGetValue(type, out existing)) return existing;
				existing = (instance, param) =>
				{
					var future = instance as IFuture;
					// A target that is a future and is no longer pending is left untouched.
					if (future != null && future.State != PromiseState.Pending) return;
					var resolvable = (IResolvable)instance;
					resolvable.Resolve();
				};
				lock (invocations) invocations[type] = existing;
				return existing;
			}

			public static Invoker Resolvable<T>()
			{
				Invoker existing;
				var type = typeof(IResolvable<T>);
				lock (invocations) if (invocations.TryGetValue(type, out existing)) return existing;
				existing = delegate(object instance, object param)
				{
					var future = instance as IFuture;
					if (future != null && future.State != PromiseState.Pending) return;
					var resolvable = (IResolvable<T>)instance;
					if (param != null)
						resolvable.Resolve((T)param);
					else
						resolvable.Resolve(default(T));
				};
				lock (invocations) invocations[type] = existing;
				return existing;
			}
		}

		protected delegate void Invoker(object instance, object param);

		protected sealed class SortByTime : IComparer<ExecuteByTime>
		{
			public static readonly SortByTime Default = new SortByTime();

			public int Compare(ExecuteByTime x, ExecuteByTime y)
			{
				if (x.ticks < y.ticks) return  1;
				if (x.ticks > y.ticks) return -1;
				return 0;
			}
		}

		protected struct ExecuteByTime
		{
			public long ticks;
			public object instance;
			public object param;
			public Invoker invoker;
		}
	}
}
