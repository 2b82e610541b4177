/*
 * Supplies follow-icon views registered under the building hover factory service name.
 */
namespace Brineria.Game.UI.Views
{
	public class FollowIconView2DFactory : UViewFactory<IState<FollowIconData>>
	{
		public override string GetServiceName()
		{
			return GameServices.BUILDING_HOVER_FACTORY;
		}
	}
}
