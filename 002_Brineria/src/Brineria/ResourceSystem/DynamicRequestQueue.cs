using System;
using System.Collections.Generic;
using System.Diagnostics;

using JetBrains.Annotations;
using BRARIMEX.Collections;
using BRARIMEX.IO;

using Pool = BRARIMEX.Collections.DynamicArray<Brineria.ResourceSystem.DynamicRequestQueue.ActiveEntry>;
using Priority = Brineria.ResourceSystem.IResourcePriority;

namespace Brineria.ResourceSystem
{
	/// <summary>
	/// Holds load requests in two stages: a priority heap of waiting entries and a buffer of
	/// running entries. Removed entries are cleared in place (receiver set to null) rather than
	/// taken out, and the null slots are reused or compacted later.
	/// </summary>
	public class DynamicRequestQueue
	{
		/// <summary>
		/// Represents a task that is enqueued in wait to enter to a <see cref="DynamicRequestQueue.buffer"/>.
		/// </summary>
		public struct QueueEntry
		{
			/// <summary>
			/// Resource provider that will be used to create the instance in call <see cref="ResourceExtensions.GetNextUncertain"/>.
			/// </summary>
			public IResourceProviderSequence sequence;

			/// <summary>
			/// The object to which will provided the instance after loading.
			/// </summary>
			public IDynamicResource receiver;

			/// <summary>
			/// Configuration parameters to load the instance.
			/// </summary>
			public ResourceOptions options;

			/// <summary>
			/// Selects whether to delay the load of an instance regardless of the conditions
			/// of entering into operation or immediately if the available space is insufficient.
			/// </summary>
			public JobRetryType jobType;

			// ----------------------------------------------------------

			/// <summary>
			/// Constructor for a queue entry.
			/// </summary>
			public QueueEntry(ResourceOptions options, IDynamicResource receiver,
				IResourceProviderSequence sequence, JobRetryType jobType)
			{
				this.options = options;
				this.receiver = receiver;
				this.sequence = sequence;
				this.jobType = jobType;
			}

			/// <summary>
			/// Referable receivers refresh their own reference priority; other receivers only if
			/// they implement IDynamicPriority. Receivers that are neither keep their current
			/// priority.
			/// </summary>
			public void RecalculatePriority()
			{
				var referable = receiver as Referable;

				// Recalculate resource reference priority.
				if (referable != null)
				{ referable.RecalculateDynamicPriority(); }

				// Recalculate direct priority value.
				else
				{
					var dynamic = receiver as IDynamicPriority;
					dynamic?.RecalculatePriority();
				}
			}

			public void Clear()
			{
				sequence = null;
				receiver = null;
				options = default(ResourceOptions);
				jobType = default(JobRetryType);
			}
		}

		/// <summary>
		/// Comparer used to sort elements depending on the priority of the <see cref="DynamicRequestQueue.QueueEntry.receiver"/> object.
		/// </summary>
		public class QueueEntryPriorityComparer : IComparer<QueueEntry>
		{
			/// <summary>
			/// Returns the default instance of the <see cref="QueueEntryPriorityComparer"/> comparer.
			/// </summary>
			public static readonly QueueEntryPriorityComparer Default = new QueueEntryPriorityComparer();

			/// <inheritdoc cref="RequestQueue.EntryPriorityComparer.Compare"/>
			public int Compare(QueueEntry x, QueueEntry y)
			{
				// A pair compares by IResourcePriority only when both receivers implement it,
				// otherwise by Referable when both are Referable. Mixed or unknown pairs count as
				// equal, so their order in the heap is arbitrary.
				var a = x.receiver as Priority;
				var b = y.receiver as Priority;

				if (a != null && b != null)
				{ return a.ComparePriority(b); }

				var referenceA = x.receiver as Referable;
				var referenceB = y.receiver as Referable;

				if (referenceA != null && referenceB != null)
				{ return referenceA.ComparePriority(referenceB); }

				return 0;
			}
		}

		/// <summary>
		/// Comparer used to detect if the stored <see cref="DynamicRequestQueue.QueueEntry.receiver"/> object matches same reference.
		/// </summary>
		public class QueueEntryEqualityByReceiver : IEqualityComparer<QueueEntry>
		{
			/// <summary>
			/// Returns the default instance of the <see cref="QueueEntryEqualityByReceiver"/> comparer.
			/// </summary>
			public static readonly QueueEntryEqualityByReceiver Default = new QueueEntryEqualityByReceiver();

			/// <inheritdoc cref="DynamicRequestQueue.ActiveEntryEqualityByReceiver.Equals"/>
			public bool Equals(QueueEntry x, QueueEntry y)
			{
				return x.receiver == y.receiver;
			}

			/// <inheritdoc cref="DynamicRequestQueue.ActiveEntryEqualityByReceiver.GetHashCode"/>
			public int GetHashCode(QueueEntry x)
			{
				// Throws on a cleared entry because the receiver is null; this comparer must not
				// be given emptied slots.
				return x.receiver.GetHashCode();
			}
		}

		// ------------------------------------------------------------

		/// <summary>
		/// Represents a task that is detained in a <see cref="DynamicRequestQueue.buffer"/> because it's already scheduled.
		/// </summary>
		public struct ActiveEntry
		{
			/// <summary>
			/// Resource provider that will be used to create the instance in call <see cref="ResourceExtensions.GetNextUncertain"/>.
			/// </summary>
			public IResourceProviderSequence sequence;

			/// <summary>
			/// The object to which will provided the instance after loading.
			/// </summary>
			public IDynamicResource receiver;

			/// <summary>
			/// Configuration parameters to load the instance.
			/// </summary>
			public ResourceOptions options;

			/// <summary>
			/// The instance that was created in call <see cref="ResourceExtensions.GetNextUncertain"/>.
			/// </summary>
			public IResourceHandle active;

			/// <summary>
			/// Selects whether to delay the load of an instance regardless of the conditions
			/// of entering into operation or immediately if the available space is insufficient.
			/// </summary>
			public JobRetryType jobType;

			/// <summary>
			/// Loading request number, in case of failure to load the asset variant number is increased.
			/// </summary>
			public int retry;

			/// <summary>
			/// Errors encountered during the resource load process.
			/// </summary>
			public MemoryWriter errors;

			// ----------------------------------------------------------

			/// <summary>
			/// Constructor for the active request.
			/// </summary>
			public ActiveEntry(QueueEntry queue)
			{
				receiver = queue.receiver;
				sequence = queue.sequence;
				options = queue.options;
				jobType = queue.jobType;

				active = null;
				errors = null;
				// Starts at -1 so the first GetNextUncertain call can advance it to the first
				// source.
				retry = -1;
			}

			/// <summary>
			/// Constructor for the active request.
			/// </summary>
			public ActiveEntry(ResourceOptions options, IDynamicResource receiver,
				IResourceProviderSequence sequence, JobRetryType jobType)
			{
				this.receiver = receiver;
				this.sequence = sequence;
				this.options = options;
				this.jobType = jobType;

				active = null;
				errors = null;
				retry = -1;
			}

			/// <summary>
			/// Set the target <see cref="IResourceHandle"/> to work
			/// and subscribe the <see cref="DynamicRequestQueue.dummyRef"/>.
			/// </summary>
			public void SetActive(IResourceHandle value)
			{
				// The dummy reference is always unsubscribed from the previous handle, even when
				// it was never subscribed because the handle already had references.
				if (active != null)
				{
					// Remove previous observer reference.
					active.Unsubscribe(dummyRef);
				}

				// Set new value.
				active = value;

				// Subscribes only when the handle has no references yet, so a handle with a count
				// of zero is not released while it loads.
				if (active != null && active.Refs < 1)
				{
					// Add new observer reference.
					active.Subscribe(dummyRef);
				}
			}

			/// <summary>
			/// Initiates loading of <see cref="DynamicRequestQueue.ActiveEntry.active"/> instance
			/// or retries the load if execution issues have been created.
			/// </summary>
			public bool Run(bool schedule)
			{
				// Returns true only when a load was handed to the scheduler or finished
				// synchronously; a false result tells the caller to release the handle.
				if (active == null)
				{ return false; }

				if (schedule)
				{
					// Enqueue a job to load the asset.
					AssetSystem.Retry(active, jobType);
				}
				else
				{
					// Check is possible to Retry on this thread.
					if (!active.CanRetry(false)) { return false; }

					// Execute the iterator to move to the next resource refresh step.
					active.Retry(false);

					// Check if the operation has been completed successfully
					return active.AsyncState == ResourceAsyncState.Done;
				}

				return true;
			}

			/// <summary>
			/// Sets the property value of the <see cref="DynamicRequestQueue.ActiveEntry.receiver"/>
			/// with the <see cref="DynamicRequestQueue.ActiveEntry.active"/> instance
			/// and unsubscribe the <see cref="DynamicRequestQueue.dummyRef"/>.
			/// </summary>
			public void Apply(bool forceNotify)
			{
				// A disposed entry has no receiver, so nothing is delivered and the handle is left
				// as it is.
				if (receiver == null)
				{ return; }

				// Remove observer reference (the owner knows about it, not us).
				if (active != null)
				{ active.Unsubscribe(dummyRef); }

				// Push an instance into target
				// and wait for the owner to release it.
				receiver.SetHandle(active, forceNotify);
				// Ownership passes to the receiver, so the later Dispose must not unsubscribe or
				// release it again.
				active = null;
			}

			/// <summary>
			/// Releases the <see cref="DynamicRequestQueue.ActiveEntry.active"/> instance.
			/// </summary>
			public void Release()
			{
				if (active == null) { return; }
				active.Release();
				SetActive(null);
			}

			/// <summary>
			/// Writes to the debug channel the last recorded loading attempt and possible error.
			/// </summary>
			[Conditional("DEBUG_RESOURCE"), Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
			public void WriteError(object error = null)
			{
				// Compiled only under the listed symbols, so the errors writer stays null in other
				// builds and the EoF message is null.
				if (errors == null)
				{ errors = MemoryWriter.Get(); }

				errors.WriteLine();
				errors.Write("#");
				errors.Write(retry);
				errors.Write(": ");

				if (error != null)
				{
					// Write a specific error message.
					errors.Write(error);
				}
				else if (active != null)
				{
					// Write a error message of the current active resource.
					var info = active.GetSourceOfError();
					var url = info.GetUrl();

					errors.Write(info.Error);
					if (!url.IsEmpty)
					{
						errors.WriteLine();
						errors.Write("URL: '");
						url.WriteTo(errors, true, true, true, true, true, true);
						errors.Write('\'');
					}
					errors.Write(" (");
					errors.Write(info.GetType().Name);
					errors.Write(")");
				}
			}

			/// <summary>
			/// Releases the <see cref="DynamicRequestQueue.ActiveEntry.active"/> instance
			/// and restores its internal state to its default values.
			/// </summary>
			public void Dispose()
			{
				sequence = null;
				receiver = null;
				options = default(ResourceOptions);
				SetActive(null);

				jobType = default(JobRetryType);

				retry = -1;

				// The writer is disposed only when present, because errors stays null unless
				// WriteError ran.
				errors.TryDispose();
				errors = null;
			}

			/// <summary>
			/// Returns a human-readable sting of an internal state for <see cref="ActiveEntry"/> structure.
			/// </summary>
			/// <returns>Text about the internal state.</returns>
			public override string ToString()
			{
				var writer = TextArrayWriter.Create();
				writer.Write("receiver: ");
				writer.Write(receiver);
				writer.WriteLine();
				writer.Write("active: ");
				writer.Write(active);
				writer.WriteLine();
				writer.Write("retry: ");
				writer.Write(retry);
				writer.WriteLine();
				writer.Write("async: ");
				writer.Write(jobType);
				return writer.AsText();
			}
		}

		/// <summary>
		/// Comparer used to detect if the stored <see cref="DynamicRequestQueue.ActiveEntry.receiver"/> object matches same reference.
		/// </summary>
		public class ActiveEntryEqualityByReceiver : IEqualityComparer<ActiveEntry>
		{
			/// <summary>
			/// Returns the default instance of the <see cref="ActiveEntryEqualityByReceiver"/> comparer.
			/// </summary>
			public static readonly ActiveEntryEqualityByReceiver Default = new ActiveEntryEqualityByReceiver();

			/// <inheritdoc cref="IEqualityComparer{T}.Equals(T,T)"/>
			public bool Equals(ActiveEntry x, ActiveEntry y)
			{
				return x.receiver == y.receiver;
			}

			/// <inheritdoc cref="IEqualityComparer{T}.GetHashCode(T)"/>
			public int GetHashCode(ActiveEntry x)
			{
				return x.receiver.GetHashCode();
			}
		}

		// ------------------------------------------------------------

		protected enum ResultOfActiveStep : byte
		{
			/// <summary>
			/// Schedule starts a load on the handle just obtained. Wait means it is still running.
			/// Success delivers the result. Release drops a failed handle so the next source is
			/// tried. Dispose drops a request whose receiver is gone. EoF means every source is
			/// used up.
			/// </summary>
			Schedule,
			Wait,
			Success,
			Release,
			Dispose,
			EoF,
		}

		// ------------------------------------------------------------

		/// <summary>
		/// Using to step-by-step iterate jobs of the <see cref="DynamicRequestQueue.buffer"/> container
		/// and move forward the resource loads process in total.
		/// </summary>
		public sealed class ActiveProcess : IStepwiseProcess
		{
			private readonly DynamicRequestQueue owner;
			private int index;

			// -------------------------------------------------------

			public ActiveProcess(DynamicRequestQueue owner)
			{ this.owner = owner; }

			// -------------------------------------------------------

			public void Warmup()
			{
				// Starts before the first slot, so the first Step handles index 0.
				index = -1;

				// Removes null instances from the internal buffer.
				owner.RemoveNullsOfBuffer();
			}

			public bool Step()
			{
				var array = owner.buffer;
				// Reads size on every step, so entries that Run adds to the buffer during the pass
				// are also processed in it.
				if (index + 1 >= array.size)
				{ return false; }

				Process(ref array.array[index += 1]);
				return true;
			}

			private void Process(ref ActiveEntry entry)
			{
				owner.StepOfActive(ref entry, out var result);

				switch (result)
				{
					case ResultOfActiveStep.Schedule:
						// Initiates or retries the loading a resource.
						entry.Run(true);
						break;

					case ResultOfActiveStep.EoF:
						// The failure is delivered to the receiver as an EoF placeholder handle
						// carrying the collected error text, with forced notification, before the
						// sequence is told about the error.
						owner.service.Delete(entry.receiver);
						var messageEoF = entry.errors != null ? entry.errors.ToString() : null;
						entry.SetActive(ResourceFactory.EoF(entry.options.uri, messageEoF));
						entry.Apply(true);
						(entry.sequence as ResourceProviderSequence)?.NotifyError(entry.receiver);
						entry.Dispose();
						break;

					case ResultOfActiveStep.Release:
						// Only the handle is dropped. The entry keeps its receiver and retry
						// count, so the next StepOfActive asks the sequence for the next source.
						entry.Release();
						break;

					case ResultOfActiveStep.Success:
						owner.service.Delete(entry.receiver);
						entry.Apply(false);
						entry.Dispose();
						break;

					case ResultOfActiveStep.Dispose:
						owner.service.Delete(entry.receiver);
						entry.Dispose();
						break;
				}
			}

			/// <summary>
			/// Writes to the debug channel for the last processed the <see cref="DynamicRequestQueue.ActiveProcess.Step"/> and the execution result.
			/// </summary>
			[Conditional("LOG_ACTIVE_PROCESS_ENTRY")]
			private static void LogProcess(ref ActiveEntry entry, ref ResultOfActiveStep result)
			{
				UnityEngine.Debug.Log("Process entry " + entry + " result " + result);
			}

			// -------------------------------------------------------

			public void Exit()
			{
				// Removes null instances from the internal buffer.
				owner.RemoveNullsOfBuffer();
			}
		}

		/// <summary>
		/// Using to step-by-step iterate jobs of the <see cref="DynamicRequestQueue.queue"/> container
		/// and move jobs from <see cref="DynamicRequestQueue.queue"/> container to <see cref="DynamicRequestQueue.buffer"/>.
		/// </summary>
		public sealed class QueueProcess : IStepwiseProcess
		{
			private readonly DynamicRequestQueue owner;
			private BinaryHeap<QueueEntry> queue;
			private Pool buffer;

			// -------------------------------------------------------

			public QueueProcess(DynamicRequestQueue owner)
			{ this.owner = owner; }

			// -------------------------------------------------------

			private bool heapify;

			public void Warmup()
			{
				// Priorities are recalculated and the heap rebuilt at most once per pass, and only
				// when at least one entry can move to the buffer.
				heapify = true;
				queue = owner.queue;
				buffer = owner.buffer;
			}

			public bool Step()
			{
				// No more entry in the waiting queue.
				if (queue.Count < 1) { return false; }

				// Can't add new executors.
				if (owner.maxActiveJobs > 0 && buffer.size >= owner.maxActiveJobs)
				{ return false; }

				if (heapify)
				{
					var enumerator = queue.GetEnumerator();
					while (enumerator.MoveNext())
					{ enumerator.now.RecalculatePriority(); }

					queue.Heapify();
					heapify = false;
				}

				// A cleared (null-receiver) queue entry can be moved too; StepOfActive reports it
				// as EoF.
				buffer.Add(new ActiveEntry(queue.Dequeue()));
				return true;
			}

			// -------------------------------------------------------

			public void Exit()
			{ }
		}

		// ------------------------------------------------------------

		protected readonly ResourceJobService service;

		public readonly BinaryHeap<QueueEntry> queue;
		public readonly Pool buffer;

		/// <summary>
		/// Applies only to QueueProcess and Promote; Run adds entries to the buffer without
		/// checking it.
		/// </summary>
		public int maxActiveJobs = 64;

		public DynamicRequestQueue(ResourceJobService service)
		{
			this.service = service;

			buffer = new Pool();
			queue = new BinaryHeap<QueueEntry>(QueueEntryPriorityComparer.Default);
		}

		// ------------------------------------------------------------

		/// <summary>
		/// Pseudo-reference used to call technical methods <see cref="IReferable.Subscribe"/>
		/// and <see cref="IReferable.Unsubscribe"/> for <see cref="IResourceHandle"/> instance.
		/// Prevent <see cref="ResourceInfo.OnReleasing"/> of resource because reference
		/// became a <see cref="IReferable.Refs"/> <see cref="Referable.Count"/> equals 0.
		/// </summary>
		private static readonly IReference dummyRef = Reference.CreateDummy(nameof(DynamicRequestQueue));

		/// <summary>
		/// Schedule load resource object if the <see cref="DynamicRequestQueue.maxActiveJobs"/> is full.
		/// </summary>
		public void Schedule(ResourceOptions options, IDynamicResource receiver,
			IResourceProviderSequence sequence, bool async)
		{
			var entry = new QueueEntry(options, receiver, sequence,
				async ? JobRetryType.Schedule : JobRetryType.ScheduleAsync);

			// Reuses a cleared heap slot by direct assignment, without sifting, so the order is
			// restored only at the next Heapify in QueueProcess.
			int i = IndexOfQueue(null);
			if (i < 0) { this.queue.Enqueue(entry); }
			else { this.queue[i] = entry; }
		}

		/// <summary>
		/// Starts load resource object immediately.
		/// </summary>
		public void Run(ResourceOptions options, IDynamicResource receiver,
			IResourceProviderSequence sequence, bool async)
		{
			var active = new ActiveEntry(options, receiver, sequence,
				async ? JobRetryType.Now : JobRetryType.NowAsync);

			int i = IndexOfBuffer(null);
			if (i < 0) { buffer.Add(active); }
			else { buffer.array[i] = active; }
		}

		/// <summary>
		/// Promotes the queued load position to the buffer, if possible.
		/// </summary>
		public bool Promote(IDynamicResource receiver, bool overflow)
		{
			// overflow lets the buffer grow past maxActiveJobs; a limit of zero or less always
			// allows it.
			overflow |= maxActiveJobs <= 0;
			int b = IndexOfBuffer(null);

			if (b < 0)
			{
				if (!overflow && buffer.size >= maxActiveJobs)
				{ return false; }
			}

			int q = IndexOfQueue(receiver);
			if (q < 0) { return false; }

			var active = new ActiveEntry(queue.array[q]);
			// The queue slot is emptied in place and stays in the heap until reused; the heap is
			// not reordered here.
			queue.array[q].Clear();

			if (b < 0)
			{ buffer.Add(active); }
			else
			{ buffer.array[b] = active; }

			return true;
		}

		/// <summary>
		/// Executes the load of the resource immediately, on the current thread.
		/// </summary>
		public JobRetryResult Instantly(ResourceOptions options,
			IDynamicResource receiver, IResourceProviderSequence sequence)
		{
			var entry = new ActiveEntry(options, receiver, sequence, JobRetryType.Now);
			// Loops until a terminal result. Wait is not handled, because Run(false) returns false
			// unless the load finished, and the handle is then released to try the next source.
			while (entry.receiver != null)
			{
				StepOfActive(ref entry, out var result);

				switch (result)
				{
					case ResultOfActiveStep.Schedule:
					{
						if(!entry.Run(false)) { entry.Release(); }
						break;
					}

					case ResultOfActiveStep.Release:
					{
						entry.Release(); // Release the resource.
						break;
					}

					case ResultOfActiveStep.Success:
					{
						entry.Apply(false); // Passes the result to the receiver.
						return JobRetryResult.Done; // Is done.
					}

					case ResultOfActiveStep.Dispose:
					{
						entry.Release();
						entry.Dispose();
						return JobRetryResult.Unrealizable;
					}

					case ResultOfActiveStep.EoF:
					{
						// Dispose already releases the dummy reference through SetActive(null);
						// the extra Release also frees the handle.
						entry.Release();
						entry.Dispose();
						return JobRetryResult.Unrealizable;
					}
				}
			}

			return JobRetryResult.Unrealizable;
		}

		/// <summary>
		/// Removes an existing request instance from <see cref="DynamicRequestQueue.buffer"/> or <see cref="DynamicRequestQueue.queue"/>.
		/// </summary>
		public bool Remove(IDynamicResource receiver, bool active)
		{
			if (active) { return RemoveOfBuffer(receiver); }
			return RemoveOfQueue(receiver);
		}

		/// <summary>
		/// Creates a process managing the interation step for the jobs buffer.
		/// </summary>
		/// <returns>Integration step process.</returns>
		public ActiveProcess CreateProcessOfActive()
		{ return new ActiveProcess(this); }

		/// <summary>
		/// Creates a process managing the queue interation step.
		/// </summary>
		/// <returns>Integration step process.</returns>
		public QueueProcess CreateProcessOfQueue()
		{ return new QueueProcess(this); }

		/// <summary>
		/// Clears main containers for jobs queue and buffer.
		/// </summary>
		public void Clear()
		{
			queue.Clear();
			buffer.Clear();
		}

		// -------------------------------------------------------

		/// <summary>
		/// Returns the index of the <see cref="DynamicRequestQueue.ActiveEntry.active"/> object
		/// in the <see cref="DynamicRequestQueue.buffer"/> container, or -1 if the container does not contain the transferred object.
		/// </summary>
		/// <param name="receiver">Object to locate in the <see cref="DynamicRequestQueue.buffer"/> container.
		/// The value can be null.</param>
		/// <returns>The zero-based index of the <paramref name="receiver"/> object in the <see cref="DynamicRequestQueue.buffer"/> container,
		/// if found; otherwise, –1.</returns>
		protected int IndexOfBuffer(IDynamicResource receiver)
		{
			var data = buffer.array;
			for (int i = 0, n = buffer.size; i < n; i++)
			{
				if (data[i].receiver == receiver)
				{ return i; }
			}
			return -1;
		}

		/// <summary>
		/// Removes the instance of the load request if it is among the received <see cref="DynamicRequestQueue.buffer"/> container.
		/// </summary>
		protected bool RemoveOfBuffer(IDynamicResource receiver)
		{
			var data = buffer.array;
			for (int i = 0, n = buffer.size; i < n; i++)
			{
				if (data[i].receiver == receiver)
				{
					data[i].Dispose();
					return true;
				}
			}
			return false;
		}

		protected void RemoveNullsOfBuffer()
		{
			// Compacts the buffer by dropping entries whose receiver is null, as a default entry
			// has. This is done before and after each pass so slot indexes stay stable while a
			// pass runs.
			buffer.RemoveDefaults(ActiveEntryEqualityByReceiver.Default);
		}

		/// <summary>
		/// Returns the index of the <see cref="DynamicRequestQueue.QueueEntry.receiver"/> object
		/// in the <see cref="DynamicRequestQueue.queue"/> container, or -1 if the container does not contain the transferred object.
		/// </summary>
		/// <param name="receiver">Object to locate in the <see cref="DynamicRequestQueue.queue"/> container.
		/// The value can be null.</param>
		/// <returns>The zero-based index of the <paramref name="receiver"/> object in the <see cref="DynamicRequestQueue.queue"/> container,
		/// if found; otherwise, –1.</returns>
		protected int IndexOfQueue(IDynamicResource receiver)
		{
			var data = queue.array;
			for (int i = 0, n = queue.size; i < n; i++)
			{
				if (data[i].receiver == receiver)
				{ return i; }
			}
			return -1;
		}

		/// <summary>
		/// Removes the instance of the load request if it is among the received <see cref="DynamicRequestQueue.queue"/> container.
		/// </summary>
		protected bool RemoveOfQueue(IDynamicResource receiver)
		{
			int i = IndexOfQueue(receiver);
			if (i < 0) { return false; }
			queue.array[i].Clear();
			return true;
		}

		// -------------------------------------------------------

		/// <summary>
		/// Makes a stepwise call to the resource loading methods defined in the <see cref="DynamicRequestQueue.ActiveEntry"/> instance.
		/// </summary>
		/// <param name="entry">Reference to the instance that performing the load.</param>
		/// <param name="result">Indicates which action should be done next.</param>
		protected void StepOfActive(ref ActiveEntry entry, out ResultOfActiveStep result)
		{
			// A null receiver means the slot was cleared. Reporting EoF makes Process run the EoF
			// branch on an empty slot.
			if (entry.receiver == null)
			{
				result = ResultOfActiveStep.EoF;
				return;
			}

			// We can't know is receiver support Status.
			if (entry.receiver.Status == ResourceStatus.Dispose)
			{
				result = ResultOfActiveStep.Dispose;
				return;
			}

			// Resource load is already in progress.
			if (entry.active != null)
			{
				var status = entry.active.Status;

				if (status == ResourceStatus.Dispose)
				{
					result = ResultOfActiveStep.Release;
					return;
				}

				// Resource is loaded or falls over.
				switch (entry.active.AsyncState)
				{
					case ResourceAsyncState.Active:
						result = ResultOfActiveStep.Wait;
						break;

					case ResourceAsyncState.Done:
						switch (status)
						{
							case ResourceStatus.Success:
								result = ResultOfActiveStep.Success;
								break;

							default:
								result = ResultOfActiveStep.Release;
								break;
						}
						break;

					// Any other async state is treated as still in progress.
					default:
						result = ResultOfActiveStep.Wait;
						break;
				}

				// [Wait] [Release] or [Success].
				return;
			}

			// Try to get next possible instance for provided resource url.
			entry.sequence.GetNextUncertain(entry.options, ref entry.retry, out var nextActive);
			entry.SetActive(nextActive);

			bool eof = nextActive == null;
			result = eof ? ResultOfActiveStep.EoF : ResultOfActiveStep.Schedule;

			if (!eof)
			{
				// Retain the cache item until the asset is fully loaded.
				AssetCacheSystem.SaveHierarchyToCache(entry.active);
			}
		}
	}
}
