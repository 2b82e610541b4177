/*
 * Anything that can be shown or hidden by a single call.
 */
namespace Brineria.Game.UI
{
	public interface IVisibilitySwitch
	{
		void SetVisible(bool value);
	}
}
