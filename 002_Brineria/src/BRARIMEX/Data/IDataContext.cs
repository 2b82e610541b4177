/*
 * Marker interface with no members, usable as a type tag.
 */
namespace BRARIMEX.Data
{
	public interface IDataContext
	{
	}
}
