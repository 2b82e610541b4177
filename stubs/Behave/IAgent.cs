// Stand-in for the Behave behaviour-tree runtime (Behave.Runtime).
namespace Behave.Runtime
{
	public interface IAgent
	{
		BehaveResult Tick(Tree sender);

		void Reset(Tree sender);
	}
}
