/*
 * A disposable that also exposes a Disposing event typed on this interface.
 */
namespace BRARIMEX
{
	public interface INotifyDispose : System.IDisposable
	{
		event DisposeEventHandler<INotifyDispose> Disposing;
	}
}
