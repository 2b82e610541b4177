// Stand-in for the Behave behaviour-tree runtime (Behave.Runtime).
namespace Behave.Runtime
{
	public static class Core
	{
		static bool initialized;

		public static void Init()
		{
			if (initialized)
				return;

			initialized = true;
			Resources.Start();
		}
	}
}
