/*
 * Tracks pending WWW requests and settles a promise for each. The Default instance registers
 * itself with a worker, which steps through the jobs one at a time. Warmup resets the cursor. Each
 * Step moves to the next live job, resolves or rejects it when it is done or timed out, and blanks
 * its slot. Exit then compacts out the blanked slots.
 */
using System.Collections.Generic;
using BRARIMEX;
using UnityEngine;

namespace Brineria.ResourceSystem
{
	public sealed class WWWProcess : IStepwiseProcess
	{
		private struct Job
		{
			public WWW www;
			public BRARIMEX.Future<WWW> promise;
			public NativeStopwatch watch;
			public int timeout;
		}

		/// <summary>
		/// Matches jobs by their WWW alone, so Exit can remove every blanked slot by comparing
		/// against default(Job), whose www is null.
		/// </summary>
		private class JobEqualityComparerByWWW : IEqualityComparer<Job>
		{
			public static readonly JobEqualityComparerByWWW Default = new JobEqualityComparerByWWW();

			public bool Equals( Job x, Job y )
			{
				return x.www == y.www;
			}

			public int GetHashCode( Job x )
			{
				return x.www != null ? x.www.GetHashCode() : 0;
			}
		}

		private static WWWProcess instance;

		/// <summary>
		/// Created on first access and submitted to AssetSystem.Worker at that time.
		/// </summary>
		public static WWWProcess Default
		{
			get
			{
				if( instance != null )
					return instance;
				instance = new WWWProcess();
				AssetSystem.Worker.SubmitProcess( instance );
				return instance;
			}
		}

		private int index;
		private bool isDirty;
		private ArraySize<Job> jobs;

		public WWWProcess()
		{
		}

		/// <summary>
		/// A timeout of zero or below never expires. Otherwise it is in milliseconds, measured from
		/// this call.
		/// </summary>
		public IFuture<WWW> AsPromise( WWW www, int timeout = -1 )
		{
			var job = new Job
			{
				watch = NativeStopwatch.StartNew(),
				promise = Promise.Create<WWW>(),
				timeout = timeout,
				www = www
			};

			Arrays.Add( ref jobs.array, ref jobs.size, job );
			return job.promise;
		}

		public void Warmup()
		{
			index = -1;
			isDirty = false;
		}

		public bool Step()
		{
			// Each call resumes after the last index and visits at most one live job before
			// returning true; false means the pass has reached the end. With three live jobs and
			// index -1, three calls visit slots 0, 1 and 2, and the fourth returns false.
			for( index++ ; index < jobs.size ; index++ )
			{
				var job = jobs.array[index];
				var www = job.www;
				if( www == null )
					continue;

				if( www.isDone )
				{
					isDirty = true;
					// The slot is cleared before the promise is settled, and the WWW is disposed
					// afterwards. An empty error text resolves the promise; any other text rejects
					// it.
					jobs.array[index] = default( Job );

					string error = www.error;
					if( string.IsNullOrEmpty( error ) )
						job.promise.Resolve( www );
					else
						job.promise.Reject( error );
					www.Dispose();
				}
				else if( job.timeout > 0 && job.watch.Milliseconds >= job.timeout )
				{
					isDirty = true;
					jobs.array[index] = default( Job );

					job.promise.Reject( "WWW request timeout!" );
					www.Dispose();
				}

				return true;
			}

			return false;
		}

		public void Exit()
		{
			if( !isDirty )
				return;

			// Slots are compacted here, not in Step, so indexes stay stable during a pass.
			Arrays.RemoveAll( jobs.array, ref jobs.size, default( Job ), JobEqualityComparerByWWW.Default );
		}
	}
}
