/*
 * Wraps a WWW request as a job: the request is either given directly or created from the factory
 * on the first Run, and later Run calls do nothing.
 */
using UnityEngine;
using BRARIMEX;
using System;

namespace Brineria
{
	public class WWWJob : TinyDisposableObject, IJob
	{
		protected WWW www;
		protected WWWFactory factory;

		public WWWJob(WWW www)
		{
			this.www = www;
		}

		public WWWJob(WWWFactory factory)
		{
			this.factory = factory;
		}

		public WWW WWW
		{
			get { return www; }
		}

		public void Run()
		{
			if(www != null)
			{
				return;
			}

			if(factory == null)
			{
				return;
			}

			www = factory.CreateWWW();
		}

		public float Progress
		{
			get
			{
				// Reports 0 before Run, 1 once the request is done or has an error message, and
				// the request's own progress otherwise, so JobQueue also retires failed downloads.
				if(www == null)
				{
					return 0;
				}

				if(www.isDone)
				{
					return 1;
				}

				if(!string.IsNullOrEmpty(www.error))
				{
					return 1;
				}

				return www.progress;
			}
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if(!disposing)
				return;

			if(www != null)
			{
				www.Dispose();
			}

			www = null;
			factory = null;
		}
	}
}
