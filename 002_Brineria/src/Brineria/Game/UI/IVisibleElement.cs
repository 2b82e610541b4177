/*
 * An element that can be shown or hidden, shaped like IVisibilitySwitch.
 */
namespace Brineria.Game.UI
{
	public interface IVisibleElement
	{
		void SetVisible(bool value);
	}
}
