// Stand-in for the Behave behaviour-tree runtime (Behave.Runtime).
namespace Behave.Runtime
{
	public enum BehaveResult
	{
		Running,
		Success,
		Failure,
		Active = Running
	}
}
