using System;
using System.Collections.Generic;

using JetBrains.Annotations;
using BRARIMEX.Collections;

namespace Brineria.ResourceSystem
{
	/// <summary>
	/// Represents a service that analyzes requests in <see cref="RequestQueue"/> for loading resources.
	/// </summary>
	public class RequestQueue
	{
		/// <summary>
		/// Represents a task that is enqueued in wait to enter to a <see cref="RequestQueue.buffer"/>.
		/// </summary>
		public struct Entry
		{
			public IResourceHandle instance;
			public JobRetryType jobType;

			// ----------------------------------------------------------

			/// <summary>
			/// Constructor for a queue entry.
			/// </summary>
			public Entry(IResourceHandle instance, JobRetryType jobType)
			{
				this.instance = instance;
				this.jobType = jobType;
			}

			public void RecalculatePriority()
			{
				var referable = instance as Referable;

				// Recalculate resource reference priority.
				if (referable != null)
				{ referable.RecalculateDynamicPriority(); }

				// Recalculate direct priority value.
				else
				{
					var dynamic = instance as IDynamicPriority;
					dynamic?.RecalculatePriority();
				}
			}

			public void Clear()
			{
				instance = null;
				jobType = default(JobRetryType);
			}
		}

		/// <summary>
		/// Comparer used to sort elements depending on the priority of the <see cref="RequestQueue.Entry.instance"/> object.
		/// </summary>
		public class EntryPriorityComparer : IComparer<Entry>
		{
			/// <summary>
			/// Returns the default instance of the <see cref="EntryPriorityComparer"/> comparer.
			/// </summary>
			public static readonly EntryPriorityComparer Default = new EntryPriorityComparer();

			/// <inheritdoc cref="IComparer{T}.Compare(T,T)"/>
			public int Compare(Entry x, Entry y)
			{
				var a = x.instance as IResourcePriority;
				var b = y.instance as IResourcePriority;

				if (a != null && b != null)
				{ return a.ComparePriority(b); }

				var referenceA = x.instance as Referable;
				var referenceB = y.instance as Referable;

				if (referenceA != null && referenceB != null)
				{ return referenceA.ComparePriority(referenceB); }

				return 0;
			}
		}

		// ------------------------------------------------------------

		protected ResourceJobService service;

		public readonly BinaryHeap<Entry> queue;
		public readonly DynamicArray<IResourceHandle> buffer;

		/// <summary>
		/// -1 means no limit, because Submit and Promote treat any value of zero or less as
		/// overflow allowed.
		/// </summary>
		public int maxActiveJobs = -1;

		public RequestQueue(ResourceJobService service)
		{
			this.service = service;

			buffer = new DynamicArray<IResourceHandle>();
			queue = new BinaryHeap<Entry>(EntryPriorityComparer.Default);
		}

		// ------------------------------------------------------------

		/// <summary>
		/// Schedule load resource object if the <see cref="RequestQueue.maxActiveJobs"/> is full.
		/// </summary>
		public void Schedule(IResourceHandle instance, bool async)
		{
			// Unlike DynamicRequestQueue.Schedule, here async maps to NowAsync.
			var entry = new Entry(instance, async ? JobRetryType.NowAsync : JobRetryType.Now);
			int i = IndexOfQueue(null);
			// Fills a removed slot in place, without sifting, so heap order can be off until the
			// heap is rebuilt.
			if (i >= 0) { queue.array[i] = entry; }
			else { queue.Enqueue(entry); }
		}

		/// <summary>
		/// Add to buffer or replace empty place declared resource to asynchronous load, if possible.
		/// </summary>
		public bool Submit(IResourceHandle instance, bool overflow)
		{
			overflow |= maxActiveJobs <= 0;

			// Free null slots are reused before the limit is checked, so a free slot is always
			// taken even at the limit.
			int i = buffer.IndexOfNull();
			if (i < 0)
			{
				if (!overflow && buffer.size >= maxActiveJobs)
				{ return false; }
			}

			if (i < 0)
			{ buffer.Add(instance); }
			else
			{ buffer.array[i] = instance; }

			return true;
		}

		/// <summary>
		/// Promotes the queued instance load position to the buffer, if possible.
		/// </summary>
		public bool Promote(IResourceHandle instance, bool overflow)
		{
			overflow |= maxActiveJobs <= 0;

			int i = buffer.IndexOfNull();
			if (i < 0)
			{
				if (!overflow && buffer.size >= maxActiveJobs)
				{ return false; }
			}

			int q = IndexOfQueue(instance);
			if (q < 0) { return false; }

			// The queue slot is emptied in place; the heap shrinks only when the heap itself
			// removes it.
			queue.array[q].Clear();

			if (i < 0)
			{ buffer.Add(instance); }
			else
			{ buffer.array[i] = instance; }

			return true;
		}

		/// <summary>
		/// Removes an existing request instance from <see cref="RequestQueue.buffer"/> or <see cref="RequestQueue.queue"/>.
		/// </summary>
		public bool Remove(IResourceHandle instance, bool active)
		{
			if (active)
			{
				// Removes the instance of the load request if it is among the received buffer container.
				return buffer.RemoveObject(instance);
			}

			// Removes the instance of the load request if it is among the received queue container.
			int i = IndexOfQueue(instance);
			if (i < 0) { return false; }
			// Setting the instance to null leaves the slot for reuse by Schedule or Promote
			// instead of removing it from the heap.
			queue.array[i].instance = null;
			return true;
		}

		/// <summary>
		/// Returns the index of the <see cref="RequestQueue.Entry.instance"/> object
		/// in the <see cref="RequestQueue.queue"/> container, or -1 if the container does not contain the transferred object.
		/// </summary>
		/// <param name="instance">Object to locate in the <see cref="RequestQueue.queue"/> container. The value can be null.</param>
		public int IndexOfQueue(IResourceHandle instance)
		{
			var data = queue.array;
			for (int i = 0, n = queue.size; i < n; i++)
			{
				if (data[i].instance == instance)
				{ return i; }
			}
			return -1;
		}

		/// <summary>
		/// Clears main containers for instances buffer and queue.
		/// </summary>
		public void Clear()
		{
			queue.Clear();
			buffer.Clear();
		}
	}
}
