/*
 * Adds and removes bindings, and is notified when one is updated.
 */
namespace BRARIMEX.ServiceLocation.Bindings
{
	public interface IBindingContainer
	{
		void AddBinding(IBinding binding);

		void NotifyUpdate(IBinding binding);

		void RemoveBinding(IBinding binding);
	}
}
