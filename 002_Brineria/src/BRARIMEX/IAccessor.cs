/*
 * Untyped get and set of a value, with Access telling which directions are allowed.
 */
namespace BRARIMEX
{
	public interface IAccessor
	{
		DataAccess Access { get; }

		object Get();

		void Set(object value);
	}
}
