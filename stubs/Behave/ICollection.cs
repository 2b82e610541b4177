// Stand-in for the Behave behaviour-tree runtime (Behave.Runtime).
namespace Behave.Runtime
{
	public interface ICollection
	{
		float Get(int id);

		bool Set(int id, float value);
	}
}
