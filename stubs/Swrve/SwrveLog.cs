// Stand-in for the Swrve Unity SDK (analytics, push, messaging): accepts and drops, nothing reaches the network.
namespace SwrveUnity
{
	public static class SwrveLog
	{
		public enum LogLevel
		{
			Verbose,
			Info,
			Warning,
			Error,
			Disabled
		}

		public static LogLevel Level = LogLevel.Verbose;
	}
}
