/*
 * Tracks resource loading work per instance and moves each instance between four request queues, a
 * dynamic queue and four plain buffers (wait, resolve, release, dispose). The public methods
 * (Retry, Wait, Promote and the Schedule methods) take an instance out of whatever queue its
 * record names and put it into the target queue or buffer. They then write back a Job record keyed
 * by the instance's identity hash, and they write the record only when the move succeeds. The
 * stepwise processes built by CreateProcessUnion do the actual work later: they dequeue, retry,
 * wait on dependencies, resolve, release or dispose items, and drop the record when an item leaves
 * the system. StepwiseSequence runs such a list one step at a time, warming up and exiting each
 * process in turn.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class ResourceJobService
    {
        /// <summary>
        /// The first five members name request queues, where items wait by priority in a heap and
        /// then run in an active buffer. The next four name plain buffers, each worked by one
        /// process. Unknown marks an instance whose scheme GetQueueType can't map. FileQueue is
        /// served by localQueue.
        /// </summary>
        public enum QueueID : byte
        {
            WebQueue,
            FileQueue,
            InbuiltQueue,
            NestedQueue,
            DynamicQueue,

            WaitBuffer,
            ResolveBuffer,
            ReleaseBuffer,
            DisposeBuffer,

            Unknown,
        }

        /// <summary>
        /// Records where an instance currently sits. active is true once the instance is in an
        /// active buffer or a plain buffer, and false while it only waits in a priority heap;
        /// Promote and RemoveJob rely on it. Job is a struct, so the dictionary holds copies, and
        /// every change must be written back with jobs[key] = job.
        /// </summary>
        public struct Job
        {
            public object instance;
            public QueueID queue;
            public bool active;

            public Job(QueueID queue, object instance, bool active)
            {
                this.queue = queue;
                this.instance = instance;
                this.active = active;
            }
        }

        // Stores the known jobs keyed by the identity hash of their instance
        protected readonly Dictionary<int, Job> jobs;

        /// <summary>
        /// Plain buffers with no cap; each is drained by its own process from CreateProcessUnion,
        /// and those processes skip null entries.
        /// </summary>
        public readonly DynamicArray<IDisposable> disposeBuffer;
        public readonly DynamicArray<IResourceHandle> releaseBuffer;
        public readonly DynamicArray<IResourceHandle> waitBuffer;
        public readonly DynamicArray<IResourceHandle> resolveBuffer;

        /// <summary>
        /// Per-source request queues. Their caps start at 16, 64, 64, 128 and 256, and the
        /// constructor halves them on mobile platforms, so 16 becomes 8. A cap of zero or less
        /// never stops QueueProcess for a full buffer.
        /// </summary>
        public readonly RequestQueue webQueue;
        public readonly RequestQueue localQueue;
        public readonly RequestQueue inbuiltQueue;
        public readonly RequestQueue nestedQueue;
        public readonly DynamicRequestQueue dynamicQueue;

        public ResourceJobService()
        {
            jobs = new Dictionary<int, Job>(Int32Comparer.Default);

            disposeBuffer = new DynamicArray<IDisposable>();
            releaseBuffer = new DynamicArray<IResourceHandle>();
            resolveBuffer = new DynamicArray<IResourceHandle>();
            waitBuffer = new DynamicArray<IResourceHandle>();

            webQueue = new RequestQueue(this) { maxActiveJobs = 16 };
            localQueue = new RequestQueue(this) { maxActiveJobs = 64 };
            inbuiltQueue = new RequestQueue(this) { maxActiveJobs = 64 };
            nestedQueue = new RequestQueue(this) { maxActiveJobs = 128 };
            dynamicQueue = new DynamicRequestQueue(this) { maxActiveJobs = 256 };

            if (Application.isMobilePlatform)
            {
                webQueue.maxActiveJobs >>= 1;
                localQueue.maxActiveJobs >>= 1;
                inbuiltQueue.maxActiveJobs >>= 1;
                nestedQueue.maxActiveJobs >>= 1;
                dynamicQueue.maxActiveJobs >>= 1;
            }
        }

        /// <summary>
        /// Returns true only for records in a loading queue, the wait buffer or the resolve buffer.
        /// An instance headed for release or dispose, or one with no record, counts as having no
        /// request.
        /// </summary>
        public bool HasRequest(object instance)
        {
            Job job;
            int key = GetJobID(instance);
            if (jobs.TryGetValue(key, out job) == false)
            {
                return false;
            }

            switch (job.queue)
            {
                case QueueID.WebQueue:
                case QueueID.FileQueue:
                case QueueID.InbuiltQueue:
                case QueueID.NestedQueue:
                case QueueID.DynamicQueue:
                case QueueID.WaitBuffer:
                case QueueID.ResolveBuffer:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// ExecuteRetry either starts the retry at once (Instantly, Now, NowAsync) or defers it
        /// (the Schedule kinds), and its result picks the destination. Schedule puts the instance
        /// in its source queue's heap, Wait puts it in the wait buffer, and Active puts it straight
        /// into the source queue's active buffer. Done returns true with no record, since nothing
        /// is left to track. An Unknown scheme makes both ScheduleJob and SubmitActiveJob return
        /// false, so no record is written.
        /// </summary>
        public bool Retry(IResourceHandle instance, JobRetryType retryType)
        {
            JobRetryResult nextAction = ExecuteRetry(instance, retryType);
            Job job = new Job(QueueID.Unknown, instance, false);

            switch (nextAction)
            {
                case JobRetryResult.Unrealizable:
                    return false;

                case JobRetryResult.Schedule:
                {
                    job.queue = GetQueueType(instance);
                    job.active = false;
                    break;
                }

                case JobRetryResult.Wait:
                {
                    job.queue = QueueID.WaitBuffer;
                    job.active = true;
                    break;
                }

                case JobRetryResult.Active:
                {
                    job.queue = GetQueueType(instance);
                    job.active = true;
                    break;
                }

                case JobRetryResult.Done:
                    return true;

                default:
                    return false;
            }

            // Only ScheduleAsync asks the queue for an async retry; Schedule asks for a sync one.
            bool succeed = job.active
                ? SubmitActiveJob(job.queue, job.instance)
                : ScheduleJob(job.queue, instance, retryType == JobRetryType.ScheduleAsync);

            if (succeed == false)
            {
                return false;
            }

            int key = GetJobID(instance);
            jobs[key] = job;
            return true;
        }

        /// <summary>
        /// Dynamic resources always go through dynamicQueue, and their record is keyed by the
        /// receiver rather than by a handle.
        /// </summary>
        public bool RetryDynamic(ResourceOptions options, IDynamicResource receiver, IResourceProviderSequence sequence, JobRetryType retryType)
        {
            JobRetryResult nextAction;
            switch (retryType)
            {
                case JobRetryType.Instantly:
                {
                    nextAction = dynamicQueue.Instantly(options, receiver, sequence);
                    if (nextAction != JobRetryResult.Unrealizable) break;

                    // When an instant retry can't be done, the receiver is given the handle from
                    // ResourceFactory.EoF for options.uri, and the call reports failure.
                    var fallback = ResourceFactory.EoF(options.uri);
                    receiver.SetHandle(fallback, true);
                    return false;
                }

                case JobRetryType.Now:
                case JobRetryType.NowAsync:
                {
                    // Now first tries an instant run and returns on Done. Any other outcome, and
                    // every NowAsync call, hands the work to dynamicQueue.Run and is recorded as
                    // active.
                    if (retryType == JobRetryType.Now)
                    {
                        nextAction = dynamicQueue.Instantly(options, receiver, sequence);
                        if (nextAction == JobRetryResult.Done)
                        {
                            return true;
                        }
                    }

                    dynamicQueue.Run(options, receiver, sequence, retryType == JobRetryType.NowAsync);
                    nextAction = JobRetryResult.Active;
                    break;
                }

                case JobRetryType.Schedule:
                case JobRetryType.ScheduleAsync:
                {
                    // Scheduled work is recorded as inactive until the dynamic queue promotes it.
                    dynamicQueue.Schedule(options, receiver, sequence, retryType == JobRetryType.ScheduleAsync);
                    nextAction = JobRetryResult.Schedule;
                    break;
                }

                default:
                    return false;
            }

            // The record starts in DynamicQueue, and only a Wait result moves it to WaitBuffer;
            // this method changes the record only.
            Job job = new Job(QueueID.DynamicQueue, receiver, false);
            switch (nextAction)
            {
                case JobRetryResult.Unrealizable:
                    return false;

                case JobRetryResult.Schedule:
                    job.active = false;
                    break;

                case JobRetryResult.Wait:
                    job.queue = QueueID.WaitBuffer;
                    job.active = true;
                    break;

                case JobRetryResult.Active:
                    job.active = true;
                    break;

                case JobRetryResult.Done:
                    return true;

                default:
                    return false;
            }

            int key = GetJobID(job.instance);
            jobs[key] = job;
            return true;
        }

        /// <summary>
        /// Uses the same identity-hash lookup as GetJobID, so an instance is found only by itself
        /// even when Equals or GetHashCode is overridden.
        /// </summary>
        public bool Exist(IResourceHandle instance)
        {
            return jobs.ContainsKey(RuntimeHelpers.GetHashCode(instance));
        }

        /// <summary>
        /// Tries a sync retry first. With strict set, a handle that can't retry synchronously gives
        /// Unrealizable; without it, an async retry is tried next. The assignments inside the
        /// CanRetry calls leave async holding the mode that passed, and that mode is then passed to
        /// Retry.
        /// </summary>
        protected static JobRetryResult Instantly(IResourceHandle instance, bool strict = true)
        {
            bool async;
            if (instance.CanRetry(async = false) == false)
            {
                if (strict) return JobRetryResult.Unrealizable;
                if (instance.CanRetry(async = true) == false) return JobRetryResult.Unrealizable;
            }

            instance.Retry(async);
            return AnalyzeRetry(instance);
        }

        /// <summary>
        /// Prefers the requested mode and falls back to the other. For example, with async true,
        /// CanRetry(true) false and CanRetry(false) true, the handle is retried synchronously.
        /// </summary>
        protected static JobRetryResult RetryNow(IResourceHandle instance, bool async)
        {
            if (instance.CanRetry(async))
            {
                instance.Retry(async);
            }
            else if (instance.CanRetry(!async))
            {
                instance.Retry(!async);
            }
            else
            {
                return JobRetryResult.Unrealizable;
            }

            return AnalyzeRetry(instance);
        }

        /// <summary>
        /// Maps the handle's state after a retry. Active splits into Wait or Active by
        /// WaitsDependencies, Done stays Done, and any other state gives default(JobRetryResult).
        /// </summary>
        protected static JobRetryResult AnalyzeRetry(IResourceHandle instance)
        {
            switch (instance.AsyncState)
            {
                case ResourceAsyncState.Active:
                    return instance.WaitsDependencies ? JobRetryResult.Wait : JobRetryResult.Active;
                case ResourceAsyncState.Done:
                    return JobRetryResult.Done;
                default:
                    return default;
            }
        }

        /// <summary>
        /// The Schedule kinds touch nothing and just return Schedule. The real retry happens when
        /// QueueProcess dequeues the entry and calls this again with that entry's jobType.
        /// </summary>
        protected static JobRetryResult ExecuteRetry(IResourceHandle instance, JobRetryType retryType)
        {
            switch (retryType)
            {
                case JobRetryType.Instantly:
                    return Instantly(instance, true);

                case JobRetryType.Now:
                case JobRetryType.NowAsync:
                    return RetryNow(instance, retryType == JobRetryType.NowAsync);

                case JobRetryType.Schedule:
                case JobRetryType.ScheduleAsync:
                    return JobRetryResult.Schedule;

                default:
                    return default;
            }
        }

        /// <summary>
        /// Moves a tracked instance out of its current queue into the wait buffer, or adds an
        /// untracked one. For an untracked instance, job starts as default(Job), so only instance
        /// and queue need filling in.
        /// </summary>
        public bool Wait(IResourceHandle instance)
        {
            Job job;
            int key = GetJobID(instance);

            if (jobs.TryGetValue(key, out job))
            {
                // The instance is already in the wait buffer, so it isn't added a second time.
                if (job.queue == QueueID.WaitBuffer)
                {
                    return true;
                }

                job.active = RemoveJob(job.queue, job.instance, job.active);
                if (!job.active)
                {
                    // Queue has the ownership of the job, so it will be moved to wait queue automatically on promotion
                    return false;
                }
            }
            else
            {
                job.instance = instance;
            }

            job.queue = QueueID.WaitBuffer;
            job.active = SubmitActiveJob(job.queue, instance);

            if (!job.active)
            {
                return false;
            }

            jobs[key] = job;
            return true;
        }

        /// <summary>
        /// Asks the instance's queue to move it from the heap into the active buffer, passing
        /// overflow through unchanged. An instance with no record skips the heap and is added
        /// straight to the active buffer of the queue its scheme maps to, so an Unknown scheme
        /// fails and leaves no record.
        /// </summary>
        public bool Promote(IResourceHandle instance, bool overflow)
        {
            Job job;
            int key = GetJobID(instance);

            if (jobs.TryGetValue(key, out job))
            {
                // An active record is already in an active buffer or a plain buffer, so true is
                // returned without touching any queue.
                if (job.active)
                {
                    return true;
                }

                job.active = PromoteJob(job.queue, job.instance, overflow);
            }
            else
            {
                job.instance = instance;
                job.queue = GetQueueType(instance);
                job.active = SubmitActiveJob(job.queue, instance);
            }

            if (!job.active)
            {
                return false;
            }

            jobs[key] = job;
            return true;
        }

        /// <summary>
        /// Follows the same steps as Wait but targets the resolve buffer, where ResolveProcess
        /// calls Resolve once Progress reaches 1 and then drops the record.
        /// </summary>
        public bool ScheduleResolve(IResourceHandle instance)
        {
            Job job;
            int key = GetJobID(instance);

            if (jobs.TryGetValue(key, out job))
            {
                if (job.queue == QueueID.ResolveBuffer)
                {
                    return true;
                }

                job.active = RemoveJob(job.queue, job.instance, job.active);
                if (!job.active)
                {
                    return false;
                }
            }
            else
            {
                job.instance = instance;
            }

            job.queue = QueueID.ResolveBuffer;
            job.active = SubmitActiveJob(job.queue, instance);
            if (!job.active)
            {
                return false;
            }

            jobs[key] = job;
            return true;
        }

        /// <summary>
        /// Follows the same steps as Wait but targets the release buffer; ReleaseProcess later
        /// calls Release and removes the record.
        /// </summary>
        public bool ScheduleRelease(IResourceHandle instance)
        {
            Job job;
            int key = GetJobID(instance);
            if (jobs.TryGetValue(key, out job))
            {
                if (job.queue == QueueID.ReleaseBuffer)
                {
                    return true;
                }

                job.active = RemoveJob(job.queue, job.instance, job.active);
                if (!job.active)
                {
                    return false;
                }
            }
            else
            {
                job.instance = instance;
            }

            job.queue = QueueID.ReleaseBuffer;
            job.active = SubmitActiveJob(job.queue, instance);
            if (!job.active)
            {
                return false;
            }

            jobs[key] = job;
            return true;
        }

        /// <summary>
        /// Accepts any IDisposable, not only handles. The record's queue becomes DisposeBuffer, and
        /// DisposeProcess later calls Dispose and removes the record.
        /// </summary>
        public bool ScheduleDispose(IDisposable instance)
        {
            Job job;
            int key = GetJobID(instance);
            if (jobs.TryGetValue(key, out job))
            {
                if (job.queue == QueueID.DisposeBuffer)
                {
                    return true;
                }

                job.active = RemoveJob(job.queue, job.instance, job.active);
                if (!job.active)
                {
                    return false;
                }
            }
            else
            {
                job.instance = instance;
            }

            job.queue = QueueID.DisposeBuffer;
            job.active = SubmitActiveJob(job.queue, instance);
            if (!job.active)
            {
                return false;
            }

            jobs[key] = job;
            return true;
        }

        /// <summary>
        /// Removes only the record. Any queue or buffer still holding the instance keeps it, and
        /// its process handles it later with no record present.
        /// </summary>
        public bool Delete(object instance)
        {
            int key = RuntimeHelpers.GetHashCode(instance);
            return jobs.Remove(key);
        }

        /// <summary>
        /// Returns the record that was removed. When there is none, job is default(Job) and the
        /// result is false.
        /// </summary>
        public bool Delete(object instance, out Job job)
        {
            int key = RuntimeHelpers.GetHashCode(instance);
            return jobs.TryGetValue(key, out job) && jobs.Remove(key);
        }

        /// <summary>
        /// Empties every buffer and queue, then disposes each tracked instance that implements
        /// IDisposable and drops all records. An instance held only in a buffer, with no record, is
        /// cleared but not disposed.
        /// </summary>
        public void Free()
        {
            disposeBuffer.Clear();
            releaseBuffer.Clear();
            waitBuffer.Clear();
            resolveBuffer.Clear();

            webQueue.Clear();
            localQueue.Clear();
            inbuiltQueue.Clear();
            nestedQueue.Clear();
            dynamicQueue.Clear();

            Dictionary<int, Job>.Enumerator jit = jobs.GetEnumerator();
            while (jit.MoveNext())
            {
                Job v = jit.Current.Value;
                if (v.instance is IDisposable disp) disp.Dispose();
            }

            jobs.Clear();
        }

        /// <summary>
        /// RuntimeHelpers.GetHashCode gives the object's identity hash and ignores any GetHashCode
        /// override, so two equal but distinct instances get separate records.
        /// </summary>
        protected int GetJobID(object instance)
        {
            return RuntimeHelpers.GetHashCode(instance);
        }

        /// <summary>
        /// Only the four request queues accept scheduled work. DynamicQueue, the buffers and
        /// Unknown return false, and Retry then writes no record.
        /// </summary>
        protected bool ScheduleJob(QueueID queue, IResourceHandle instance, bool async)
        {
            switch (queue)
            {
                case QueueID.WebQueue:
                    webQueue.Schedule(instance, async);
                    return true;

                case QueueID.FileQueue:
                    localQueue.Schedule(instance, async);
                    return true;

                case QueueID.InbuiltQueue:
                    inbuiltQueue.Schedule(instance, async);
                    return true;

                case QueueID.NestedQueue:
                    nestedQueue.Schedule(instance, async);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Adds straight to an active or plain buffer, bypassing priority and the queue cap. The as
        /// casts add null when the instance has the wrong type, and the processes skip null
        /// entries. DynamicQueue and Unknown return false.
        /// </summary>
        protected bool SubmitActiveJob(QueueID queue, object instance)
        {
            switch (queue)
            {
                case QueueID.WebQueue:
                    webQueue.buffer.Add(instance as IResourceHandle);
                    break;

                case QueueID.FileQueue:
                    localQueue.buffer.Add(instance as IResourceHandle);
                    break;

                case QueueID.InbuiltQueue:
                    inbuiltQueue.buffer.Add(instance as IResourceHandle);
                    break;

                case QueueID.NestedQueue:
                    nestedQueue.buffer.Add(instance as IResourceHandle);
                    break;

                case QueueID.WaitBuffer:
                    waitBuffer.Add(instance as IResourceHandle);
                    break;

                case QueueID.ResolveBuffer:
                    resolveBuffer.Add(instance as IResourceHandle);
                    break;

                case QueueID.ReleaseBuffer:
                    releaseBuffer.Add(instance as IResourceHandle);
                    break;

                case QueueID.DisposeBuffer:
                    disposeBuffer.Add(instance as IDisposable);
                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only the queues can promote; a record that sits in a plain buffer gets false.
        /// </summary>
        protected bool PromoteJob(QueueID queue, object instance, bool overflow)
        {
            switch (queue)
            {
                case QueueID.WebQueue:
                    return webQueue.Promote(instance as IResourceHandle, overflow);

                case QueueID.FileQueue:
                    return localQueue.Promote(instance as IResourceHandle, overflow);

                case QueueID.InbuiltQueue:
                    return inbuiltQueue.Promote(instance as IResourceHandle, overflow);

                case QueueID.NestedQueue:
                    return nestedQueue.Promote(instance as IResourceHandle, overflow);

                case QueueID.DynamicQueue:
                    return dynamicQueue.Promote(instance as IDynamicResource, overflow);

                default:
                    return false;
            }
        }

        /// <summary>
        /// For the plain buffers, removal happens only when the record is active, since only active
        /// records were added to them. The request queues receive the active flag and handle it
        /// themselves.
        /// </summary>
        protected bool RemoveJob(QueueID queue, object instance, bool active)
        {
            switch (queue)
            {
                case QueueID.WebQueue:
                    return webQueue.Remove(instance as IResourceHandle, active);

                case QueueID.FileQueue:
                    return localQueue.Remove(instance as IResourceHandle, active);

                case QueueID.InbuiltQueue:
                    return inbuiltQueue.Remove(instance as IResourceHandle, active);

                case QueueID.NestedQueue:
                    return nestedQueue.Remove(instance as IResourceHandle, active);

                case QueueID.DynamicQueue:
                    return dynamicQueue.Remove(instance as IDynamicResource, active);

                case QueueID.WaitBuffer:
                    return active && waitBuffer.RemoveObject(instance);

                case QueueID.ResolveBuffer:
                    return active && resolveBuffer.RemoveObject(instance);

                case QueueID.ReleaseBuffer:
                    return active && releaseBuffer.RemoveObject(instance);

                case QueueID.DisposeBuffer:
                    return active && disposeBuffer.RemoveObject(instance);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns null for DynamicQueue, the buffers and Unknown; WaitProcess treats null as a
        /// reason to keep the item in the wait buffer.
        /// </summary>
        protected RequestQueue GetQueue(QueueID queue)
        {
            switch (queue)
            {
                case QueueID.WebQueue:
                    return webQueue;
                case QueueID.FileQueue:
                    return localQueue;
                case QueueID.InbuiltQueue:
                    return inbuiltQueue;
                case QueueID.NestedQueue:
                    return nestedQueue;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A nested resource wins over any scheme. The scheme switch is an exact, case-sensitive
        /// string match, so only res, file, http and https map to queues; any other scheme string,
        /// such as "HTTP" or "ftp", gives Unknown.
        /// </summary>
        protected QueueID GetQueueType(IResourceHandle instance)
        {
            if (instance is INestedResource)
            {
                return QueueID.NestedQueue;
            }

            const string http = "http";
            const string file = "file";
            const string res = "res";

            switch (instance.Url.scheme)
            {
                case res: return QueueID.InbuiltQueue;
                case file: return QueueID.FileQueue;
                case http:
                case "https": return QueueID.WebQueue;
                default: return QueueID.Unknown;
            }
        }

        /// <summary>
        /// The queue is set to the wait buffer. WaitProcess works out the source queue again from the
        /// scheme when the dependencies are done. Untracked instances are not added.
        /// </summary>
        protected void ToWaitBuffer(IResourceHandle instance)
        {
            Job job;
            int key = RuntimeHelpers.GetHashCode(instance);
            if (jobs.TryGetValue(key, out job))
            {
                // The record is marked active so that Promote leaves it alone and RemoveJob takes
                // it out of waitBuffer.
                waitBuffer.Add(instance);
                job.queue = QueueID.WaitBuffer;
                job.active = true;
                jobs[key] = job;
            }
        }

        /// <summary>
        /// Marks the record active but keeps its queue, so a later RemoveJob passes active true to
        /// that source queue. Untracked instances are ignored.
        /// </summary>
        protected void NotifyPromotion(object instance)
        {
            Job job;
            int key = RuntimeHelpers.GetHashCode(instance);
            if (jobs.TryGetValue(key, out job))
            {
                job.active = true;
                jobs[key] = job;
            }
        }

        /// <summary>
        /// The list puts dispose and release first, then each active buffer's resolve check, then
        /// the wait buffer, the heap dequeuers and finally the resolve buffer. The web queue's
        /// QueueProcess sits right after its own resolve check and ahead of the wait process, while
        /// the file, built-in and nested QueueProcesses come after the wait process. The dynamic
        /// queue builds its own two processes.
        /// </summary>
        internal ProcessUnion CreateProcessUnion()
        {
            return new ProcessUnion
            {
                processes = new DynamicArray<IStepwiseProcess>
                {
                    // Delete processes
                    new DisposeProcess(this, disposeBuffer),
                    new ReleaseProcess(this, releaseBuffer),

                    // Active processes
                    new ResolveProcess(this, webQueue.buffer),
                    new QueueProcess(this, webQueue),

                    new ResolveProcess(this, localQueue.buffer),
                    new ResolveProcess(this, inbuiltQueue.buffer),
                    new ResolveProcess(this, nestedQueue.buffer),
                    dynamicQueue.CreateProcessOfActive(),

                    // Wait process
                    new WaitProcess(this, waitBuffer),

                    // Queue processes
                    new QueueProcess(this, localQueue),
                    new QueueProcess(this, inbuiltQueue),
                    new QueueProcess(this, nestedQueue),
                    dynamicQueue.CreateProcessOfQueue(),

                    // Resolve processes
                    new ResolveProcess(this, resolveBuffer),
                },
            };
        }

        /// <summary>
        /// Scans waitBuffer once per pass. Each Step skips null entries and acts on the next live
        /// one. A disposed handle, or one whose state is None or Done, is dropped with its record;
        /// one still waiting on dependencies stays; any other is handed to its source RequestQueue
        /// with Submit. Entries are set to null rather than removed, so index stays valid, and Exit
        /// compacts the buffer once.
        /// </summary>
        public sealed class WaitProcess : IStepwiseProcess
        {
            private int index;
            private bool isDirty;

            private readonly ResourceJobService service;
            private readonly DynamicArray<IResourceHandle> buffer;

            public WaitProcess(ResourceJobService service, DynamicArray<IResourceHandle> buffer)
            {
                this.buffer = buffer;
                this.service = service;
            }

            public void Warmup()
            {
                // Starts at -1 because Step increments before reading.
                index = -1;
                isDirty = false;
            }

            public bool Step()
            {
                index++;
                while (index < buffer.size)
                {
                    IResourceHandle item = buffer.array[index];
                    if (item == null)
                    {
                        isDirty = true;
                    }
                    else if (item.Status == ResourceStatus.Dispose ||
                        item.AsyncState == ResourceAsyncState.None ||
                        item.AsyncState == ResourceAsyncState.Done)
                    {
                        isDirty = true;
                        service.Delete(item);
                        buffer.array[index] = null;
                        return true;
                    }
                    else
                    {
                        // The item is still waiting, so it stays, and the next Step moves on to
                        // the following index.
                        if (item.WaitsDependencies) return true;

                        var queue = service.GetQueueType(item);
                        var requestQueue = service.GetQueue(queue);

                        // With no request queue for the scheme, or when Submit refuses, the item
                        // stays here and is tried again on a later pass.
                        if (requestQueue == null || requestQueue.Submit(item, false) == false) return true;

                        Job job;
                        int job_key = RuntimeHelpers.GetHashCode(item);
                        // Only the queue changes; active keeps the value set when the item entered
                        // the wait buffer.
                        if (service.jobs.TryGetValue(job_key, out job))
                        {
                            job.queue = queue;
                            service.jobs[job_key] = job;
                        }

                        isDirty = true;
                        buffer.array[index] = null;
                        return true;
                    }

                    index++; // not analyzed the current object
                }

                return false;
            }

            public void Exit()
            {
                if (isDirty) buffer.RemoveNulls();
            }
        }

        /// <summary>
        /// Checks one buffer once per pass. An item that is live and Active with Progress below 1,
        /// for example 0.99, stays; at 1 or more it is resolved. An item that is disposed or no
        /// longer Active is dropped without Resolve. Each dropped or resolved item is nulled out
        /// and its record removed, and Exit compacts the buffer as in WaitProcess.
        /// </summary>
        public sealed class ResolveProcess : IStepwiseProcess
        {
            private int index;
            private bool isDirty;

            private readonly ResourceJobService service;
            private readonly DynamicArray<IResourceHandle> buffer;

            public ResolveProcess(ResourceJobService service, DynamicArray<IResourceHandle> buffer)
            {
                this.buffer = buffer;
                this.service = service;
            }

            public void Warmup()
            {
                index = -1;
                isDirty = false;
            }

            public bool Step()
            {
                index++;
                while (index < buffer.size)
                {
                    IResourceHandle item = buffer.array[index];
                    if (item == null)
                    {
                        isDirty = true;
                    }
                    else
                    {
                        if (item.Status != ResourceStatus.Dispose && item.AsyncState == ResourceAsyncState.Active)
                        {
                            if (item.Progress < 1) return true;
                            item.Resolve();
                        }

                        isDirty = true;
                        buffer.array[index] = null;
                        int key = RuntimeHelpers.GetHashCode(item);

                        service.jobs.Remove(key);
                        return true;
                    }

                    index++; // not analyzed the current object
                }

                return false;
            }

            public void Exit()
            {
                if (isDirty) buffer.RemoveNulls();
            }
        }

        /// <summary>
        /// Drains the release buffer one instance per Step, taken with Pop, calling Release and
        /// removing the record. Null entries are popped and skipped within the same Step. Returns
        /// false once the buffer is empty.
        /// </summary>
        public sealed class ReleaseProcess : IStepwiseProcess
        {
            private readonly ResourceJobService service;
            private readonly DynamicArray<IResourceHandle> buffer;

            public ReleaseProcess(ResourceJobService service, DynamicArray<IResourceHandle> buffer)
            {
                this.service = service;
                this.buffer = buffer;
            }

            public void Warmup()
            {
                // Do nothing.
            }

            public bool Step()
            {
                while (buffer.size > 0)
                {
                    IResourceHandle instance = buffer.Pop();
                    if (instance == null) continue;

                    instance.Release();
                    int key = RuntimeHelpers.GetHashCode(instance);

                    service.jobs.Remove(key);
                    return true;
                }

                return false;
            }

            public void Exit()
            {
                // Do nothing.
            }
        }

        /// <summary>
        /// Works like ReleaseProcess, but calls Dispose on entries from the dispose buffer.
        /// </summary>
        public sealed class DisposeProcess : IStepwiseProcess
        {
            private readonly ResourceJobService service;
            private readonly DynamicArray<IDisposable> buffer;

            public DisposeProcess(ResourceJobService service, DynamicArray<IDisposable> buffer)
            {
                this.buffer = buffer;
                this.service = service;
            }

            public void Warmup()
            {
                // Do nothing.
            }

            public bool Step()
            {
                while (buffer.size > 0)
                {
                    IDisposable instance = buffer.Pop();
                    if (instance is null) continue;

                    instance.Dispose();
                    int key = RuntimeHelpers.GetHashCode(instance);

                    service.jobs.Remove(key);
                    return true;
                }

                return false;
            }

            public void Exit()
            {
                // Do nothing.
            }
        }

        /// <summary>
        /// Moves entries from a request queue's heap into its active buffer, one per Step, until
        /// the heap is empty or the buffer reaches maxActiveJobs.
        /// </summary>
        public sealed class QueueProcess : IStepwiseProcess
        {
            private bool heapify;
            private BinaryHeap<RequestQueue.Entry> queue;
            private DynamicArray<IResourceHandle> buffer;

            private readonly RequestQueue owner;
            private readonly ResourceJobService service;

            public QueueProcess(ResourceJobService service, RequestQueue owner)
            {
                this.service = service;
                this.owner = owner;
            }

            public void Warmup()
            {
                // The owner's heap and buffer are read again at each Warmup, and heapify is set so
                // the first Step of the pass refreshes priorities.
                queue = owner.queue;
                buffer = owner.buffer;

                heapify = true;
            }

            public bool Step()
            {
                if (queue.Count < 1) return false;
                // Cap check: with maxActiveJobs 8 and 8 items active, no entry leaves the heap
                // until a ResolveProcess frees a slot. Both checks come before the heapify step,
                // so an empty heap or a full buffer skips the priority rebuild.
                if (owner.maxActiveJobs > 0 && buffer.size >= owner.maxActiveJobs) return false;

                // Priorities are recalculated for every entry and the heap is rebuilt, once per
                // pass, before the first dequeue.
                if (heapify)
                {
                    BinaryHeap<RequestQueue.Entry>.Enumerator it = queue.GetEnumerator();
                    while (it.MoveNext()) it.now.RecalculatePriority();
                    queue.Heapify();

                    heapify = false;
                }

                RequestQueue.Entry entityEntry = queue.Dequeue();
                // An entry with no instance is dropped, and returning true lets the sequence call
                // again.
                if (entityEntry.instance is null) return true;

                ResourceStatus status = entityEntry.instance.Status;
                // A handle that already succeeded or is disposed isn't retried and falls through
                // to the record removal below.
                if (status != ResourceStatus.Dispose && status != ResourceStatus.Success)
                {
                    var nextAction = ExecuteRetry(entityEntry.instance, entityEntry.jobType);
                    switch (nextAction)
                    {
                        case JobRetryResult.Wait:
                        {
                            // Dependencies are pending, so the handle goes to the wait buffer,
                            // which takes it only if it still has a record.
                            service.ToWaitBuffer(entityEntry.instance);
                            return true;
                        }

                        case JobRetryResult.Active:
                        {
                            // The handle is running, so it joins the active buffer, where a
                            // ResolveProcess watches its progress, and its record is marked
                            // active.
                            buffer.Add(entityEntry.instance);
                            service.NotifyPromotion(entityEntry.instance);
                            return true;
                        }

                        // Done adds nothing to any buffer, so the record is removed below.
                        case JobRetryResult.Done:
                            break;

                        // Unrealizable, like any result without a case here, ends at the record
                        // removal below, so the handle leaves the job system.
                        case JobRetryResult.Unrealizable:
                            break;
                    }
                }

                int key = RuntimeHelpers.GetHashCode(entityEntry.instance);
                service.jobs.Remove(key);
                return true;
            }

            public void Exit()
            {
            }
        }

        /// <summary>
        /// Step always returns false, so each Warmup-to-Exit cycle runs one step. stepID alternates
        /// across cycles: the first cycle takes a start timestamp, and the second takes the stop
        /// timestamp and logs a table of queue sizes. The next Warmup sees stepID 2 and starts
        /// over, so LOAD is the time between those two steps.
        /// </summary>
        protected sealed class StatsProcess : IStepwiseProcess
        {
            private int stepID;
            private long startTime;
            private long stopTime;
            private TextArrayWriter buffer;

            private readonly ResourceJobService owner;

            private readonly string tableLine = new string('-', 32);

            public StatsProcess(ResourceJobService owner)
            {
                this.owner = owner;
            }

            public void Warmup()
            {
                // Resets only after both steps have run; after step 1, stepID stays 1 so the next
                // Step becomes step 2.
                if (stepID > 1)
                {
                    stepID = 0;
                }
            }

            public bool Step()
            {
                switch (++stepID)
                {
                    case 1:
                    {
                        startTime = Stopwatch.GetTimestamp();
                        break;
                    }

                    case 2:
                    {
                        stopTime = Stopwatch.GetTimestamp();
                        buffer = TextArrayWriter.Create();
                        WriteHeader();

                        WriteQueueStats("Web   ", owner.webQueue);
                        WriteQueueStats("File  ", owner.localQueue);
                        WriteQueueStats("Built-in", owner.inbuiltQueue);
                        WriteQueueStats("Nested", owner.nestedQueue);
                        WriteQueueStats("Dynamic", owner.dynamicQueue);
                        WriteQueueStats("Wait  ", owner.waitBuffer);
                        WriteQueueStats("Release", owner.releaseBuffer);
                        WriteQueueStats("Dispose", owner.disposeBuffer);

                        UnityEngine.Debug.Log(buffer.AsText());
                        buffer = default;
                        break;
                    }
                }

                return false;
            }

            public void Exit()
            {
            }

            private void WriteHeader()
            {
                // Tick differences convert to milliseconds as difference × 1000 /
                // Stopwatch.Frequency. Frame time runs from TimeTracker.startOfFrame to the stop
                // timestamp; for example, 16.7 ms gives a frameRate of 59 after the int cast.
                double stats_ms = (stopTime - startTime) * 1000.0 / Stopwatch.Frequency;
                double milli_ms = (stopTime - TimeTracker.startOfFrame) * 1000.0 / Stopwatch.Frequency;
                int frameRate = (int)(1_000 / milli_ms);

                buffer.Write("***    RESOURCE JOB STATS    ***");
                buffer.WriteLine();

                buffer.Write("FPS: ");
                // A frame time under 1 ms, for example 0.5 ms giving 2000, is shown as >1000.
                if (frameRate > 1_000)
                {
                    buffer.Write(">1000");
                }
                else
                {
                    buffer.Write(frameRate);
                }

                buffer.Write(" | LOAD: ");
                if (stats_ms >= 1)
                {
                    buffer.Write(stats_ms.ToString("F0"));
                }
                else
                {
                    buffer.Write("<1");
                }

                buffer.Write("ms / ");
                buffer.Write(milli_ms.ToString("F0"));

                buffer.Write("ms ");
                // Shows the stats time as a share of the frame; for example, 4 ms of 16 ms prints
                // (25%).
                buffer.Write(string.Format("({0:N0}%)", stats_ms / milli_ms * 100));
                buffer.WriteLine();

                buffer.Write(tableLine);
                buffer.WriteLine();

                WriteLine("Name", " Active", "Queue");
                buffer.Write(tableLine);
                buffer.WriteLine();
            }

            /// <summary>
            /// Plain buffers have no cap and no heap, so the max column shows ∞ and the queue
            /// column shows -.
            /// </summary>
            private void WriteQueueStats<T>(string name, DynamicArray<T> x)
            {
                string activeCount = x.size.ToString("D");
                WriteLine(name, activeCount, "∞", "-");
            }

            private void WriteQueueStats(string name, DynamicRequestQueue x)
            {
                string activeCount = x.buffer.size.ToString();
                // A negative cap prints ∞, while zero prints as 0.
                string totalCount = x.maxActiveJobs >= 0 ? x.maxActiveJobs.ToString() : "∞";
                string queueCount = x.queue.Count.ToString();

                WriteLine(name, activeCount, totalCount, queueCount);
            }

            private void WriteQueueStats(string name, RequestQueue x)
            {
                string activeCount = x.buffer.size.ToString();
                string totalCount = x.maxActiveJobs >= 0 ? x.maxActiveJobs.ToString() : "∞";
                string queueCount = x.queue.Count.ToString();

                WriteLine(name, activeCount, totalCount, queueCount);
            }

            private void WriteLine(string v1, string v2, string v3)
            {
                buffer.Write(string.Format("{0,-10} | {1,-8} | {2,-8}", v1, v2, v3));
                buffer.WriteLine();
            }

            private void WriteLine(string name, string activeCount, string maxCount, string queueCount)
            {
                // The name is left-aligned in 10 columns, active right-aligned in 3 and max
                // left-aligned in 2, so 5 active of 16 shows as "  5 / 16".
                buffer.Write(string.Format("{0,-10} | {1,3} / {2,-2} | {3,-8}", name, activeCount, maxCount, queueCount));
                buffer.WriteLine();
            }
        }
    }

    /// <summary>
    /// Runs a list of processes as one long series of steps. Each Step warms up the next process if
    /// none is current, steps it, and exits it when it returns false. That switch-over call still
    /// returns true, so false comes only once the list is done or missing. Example with A (one true
    /// step) and B (no steps): the calls return true (A works), true (A exits), true (B warms,
    /// steps and exits), then false.
    /// </summary>
    public struct StepwiseSequence
    {
        /// <summary>
        /// The position lives in these struct fields, so a copied StepwiseSequence advances
        /// independently of the original while sharing the same process list.
        /// </summary>
        private int _i;
        private IStepwiseProcess _active;
        private readonly DynamicArray<IStepwiseProcess> _buffer;

        public StepwiseSequence(DynamicArray<IStepwiseProcess> buffer)
        {
            _i = -1;
            _active = null;
            _buffer = buffer;
        }

        public bool Step()
        {
            if (_buffer is null) return false;

            if (_active is null)
            {
                // Once past the last process, _i stays there, so further Steps keep returning
                // false until Exit resets it.
                if (_i + 1 >= _buffer.size) return false;

                _active = _buffer.array[_i += 1];
                _active.Warmup();
            }

            if (_active.Step()) return true;

            _active.Exit();
            _active = null;
            return true;
        }

        /// <summary>
        /// Rewinds to the first process and exits the current one, so the next Step begins a fresh
        /// pass with Warmup.
        /// </summary>
        public void Exit()
        {
            _i = -1;
            if (_active is null) return;

            _active.Exit();
            _active = null;
        }
    }
}
