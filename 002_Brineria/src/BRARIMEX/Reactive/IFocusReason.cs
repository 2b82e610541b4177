/*
 * Empty marker interface that adds no members to its implementers.
 */
namespace BRARIMEX.Reactive
{
	public interface IFocusReason
	{
	}
}
