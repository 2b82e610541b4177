/*
 * Runs jobs from factories with at most MaxCount active at once, 4 by default. Factories scheduled
 * while the limit is reached wait in a priority queue ordered by their priority. Process must be
 * called repeatedly: it first retires finished jobs, then starts waiting factories in the freed
 * slots.
 */
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria
{
	public class JobQueue
	{
		protected int maxCount;
		protected List<KeyValue<JobFactory, IJob>> active;
		protected PriorityQueue<JobFactory> priorityQueue;

		public JobQueue()
		{
			maxCount = 4;

			active = new List<KeyValue<JobFactory, IJob>>();

			priorityQueue = new PriorityQueue<JobFactory>(PriorityObjectComparer<JobFactory>.Default);
		}

		public int MaxCount
		{
			get { return maxCount; }
			set { maxCount = value; }
		}

		public void Schedule(JobFactory factory)
		{
			if(factory == null)
			{
				return;
			}

			if(active.Count >= maxCount)
			{
				Enqueue(factory);
			}
			else
			{
				RunJob(factory);
			}
		}

		public void Process()
		{
			ProcessActive();
			ProcessQueue();
		}

		protected void ProcessActive()
		{
			// Walks backwards so RemoveAt does not shift entries that are still to be checked. A
			// finished job gets its Completed notification first and is disposed afterwards.
			for(int i = active.Count - 1; i >= 0; --i)
			{
				KeyValue<JobFactory, IJob> job = active[i];


                if(!job.value.IsDone())
                {
                    continue;
                }

                using(job.value)
				{
					job.key.NotifyComplete(job.value);
				}

				active.RemoveAt(i);
			}
		}

		protected void ProcessQueue()
		{
			if(active.Count >= maxCount)
			{
				return;
			}

			JobFactory factory;
			if(!GetNext(out factory))
			{
				return;
			}

			// Fills slots one at a time: with MaxCount 4, two active jobs and three waiting
			// factories, two factories start and one keeps waiting.
			do
			{
				RunJob(factory);
			}
			while(active.Count < maxCount && GetNext(out factory));
		}

		protected void RunJob(JobFactory factory)
		{
			IJob job = factory.GetDefferedOrCreate();
			job.Run();

			active.Add(new KeyValue<JobFactory, IJob>(factory, job));
		}

		protected void Enqueue(JobFactory factory)
		{
			priorityQueue.Enqueue(factory);
		}

		protected bool GetNext(out JobFactory value)
		{
			if(priorityQueue != null && priorityQueue.Count > 0)
			{
				value = priorityQueue.Dequeue();
				return true;
			}

			value = null;
			return false;
		}
	}
}
