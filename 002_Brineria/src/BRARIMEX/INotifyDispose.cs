namespace BRARIMEX
{
	public interface INotifyDispose
	{
		event DisposeEventHandler<INotifyDispose> Disposing;
	}
}
