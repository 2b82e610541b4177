/*
 * Two display modes; Single is member zero and therefore the default value.
 */
namespace Project.Game.UI.uGUI.Windows.PetInfo
{
	public enum PetInfoMode
	{
		Single,
		Multiple
	}
}
