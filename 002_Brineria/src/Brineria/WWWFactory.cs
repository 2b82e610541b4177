using UnityEngine;
using BRARIMEX;

namespace Brineria
{
	/// <summary>
	/// Creates a WWWJob that builds its request lazily from URL and ThreadPriority.
	/// </summary>
	public class WWWFactory : JobFactory
	{
		protected string url;
		protected ThreadPriority threadPriority = ThreadPriority.Normal;

		public WWWFactory()
		{
		}

		public WWWFactory(string url)
		{
			this.url = url;
		}

		public string URL
		{
			get { return url; }
			set { url = value; }
		}

		public ThreadPriority ThreadPriority
		{
			get { return threadPriority; }
			set { threadPriority = value; }
		}

		protected override IJob DoCreateJob()
		{
			return new WWWJob(this);
		}

		public WWW CreateWWW()
		{
			WWW www = WebUtility.CreateWWW(url);
			// Applied to each new WWW, so later property changes affect only requests not yet
			// created.
			www.threadPriority = threadPriority;

			return www;
		}
	}
}
