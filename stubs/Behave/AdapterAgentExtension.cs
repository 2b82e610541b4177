// Stand-in for the Behave behaviour-tree runtime (Behave.Runtime).
namespace Behave.Runtime
{
	public static class AdapterAgentExtension
	{
		public static object GetData(this IAgent agent)
		{
			return null;
		}
	}
}
