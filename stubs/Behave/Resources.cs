// Stand-in for the Behave behaviour-tree runtime (Behave.Runtime).
using System;
using System.Diagnostics;

namespace Behave.Runtime
{
	public static class Resources
	{
		static readonly Stopwatch clock = new Stopwatch();

		internal static void Start()
		{
			clock.Start();
		}

		public static float Time
		{
			get { return (float)clock.Elapsed.TotalSeconds; }
		}

		public static void LogError(string message, params object[] args)
		{
			Console.Error.WriteLine(args.Length == 0 ? message : string.Format(message, args));
		}
	}
}
