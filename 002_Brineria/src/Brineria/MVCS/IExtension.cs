/*
 * Contract for something that extends a given context when Extend is called.
 */
namespace Brineria.MVCS
{
	#region IExtension

	public interface IExtension
	{
		void Extend(IContext context);
	}

	#endregion
}
