/*
 * Exposes a single read-only Mono value of type T.
 */
namespace BRARIMEX.Patterns
{
	public interface IHaveMonoState<T>
	{
		T Mono { get; }
	}
}
