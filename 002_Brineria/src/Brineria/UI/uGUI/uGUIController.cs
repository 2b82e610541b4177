namespace Brineria.UI.uGUI
{
	/// <summary>
	/// Element that drives a UI layer of its own rather than a window.
	/// </summary>
	public class uGUIController : uGUIElement
	{
	}
}
