/*
 * Returns the fly destination for a given game entity.
 */
namespace Brineria.Game.UI.uGUI.Windows
{
	public interface IFlyResourcesReceiver
    {
		IFlyResourceDestenation GetDestenationPoint(GameEntity item);
    }
}
