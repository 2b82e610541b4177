/*
 * Base for producers of the jobs that JobQueue schedules. Subclasses supply DoCreateJob. Jobs can
 * be built ahead into a first-in, first-out deferred queue, and they are handed out from it before
 * any new one is built. Created subscribers hear about a job when it is built, and Completed
 * subscribers when the queue reports it finished.
 */
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria
{
	public abstract class JobFactory : PriorityObject
	{
		protected EventList<System.Action<IJob>> cretedEvents;
		protected EventList<System.Action<IJob>> completedEvents;
		protected Queue<IJob> deffered;

		public EventList<System.Action<IJob>> Created
		{
			get { return cretedEvents; }
			set { cretedEvents = value; }
		}

		public EventList<System.Action<IJob>> Completed
		{
			get { return completedEvents; }
			set
			{
				completedEvents = value;
			}
		}

		public virtual bool CanCreateDeferred
		{
			get { return true; }
		}

		public int DefferedCount
		{
			get { return deffered == null ? 0 : deffered.Count; }
		}

		public Queue<IJob> Deffered
		{
			get { return deffered; }
		}

		public IJob CreateDefferedJob()
		{
			IJob job = DoCreateJob();

			NotifyCreate(job);

			if(deffered == null)
			{
				deffered = new Queue<IJob>();
			}

			deffered.Enqueue(job);

			return job;
		}

		/// <summary>
		/// Deferred jobs were already announced when they were built, so only a freshly built job
		/// triggers Created here.
		/// </summary>
		public IJob GetDefferedOrCreate()
		{
			if(deffered != null && deffered.Count > 0)
			{
				return deffered.Dequeue();
			}

			IJob job = DoCreateJob();

			NotifyCreate(job);

			return job;
		}

		protected abstract IJob DoCreateJob();

		protected void NotifyCreate(IJob job)
		{
			cretedEvents.Execute(job);
		}

		public void NotifyComplete(IJob job)
		{
			completedEvents.Execute(job);
		}

	}
}
