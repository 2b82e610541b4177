/*
 * Contract for objects that hold a settable reference to a Pool.
 */
namespace BRARIMEX.Collections
{
	public interface IHavePool
	{
		Pool Pool { get; set; }
	}
}
