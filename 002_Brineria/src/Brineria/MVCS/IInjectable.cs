/*
 * Objects that take what they need from an IContext in Inject.
 */
namespace Brineria.MVCS
{
	public interface IInjectable
	{
		void Inject(IContext context);
	}
}
