namespace Brineria.Game.Controllers
{
	/// <summary>
	/// A window that handles the device's back key itself.
	/// </summary>
	public interface IBackTouchReceiver
	{
		void OnBackTouched();
	}
}
