// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public static class Profiler
	{
		public static int GetRuntimeMemorySize(Object o) { return 0; }
	}
}
