/*
 * Applies injections to an instance that already exists.
 */
namespace BRARIMEX.ServiceLocation.Activation
{
	public interface IActivationContext
	{
		void ApplyInjections(object instance);
	}
}
