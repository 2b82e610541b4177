/*
 * Holds social-link buttons, each a FeaturedItemRenderer bound to a FeaturedItemEntity.
 */
namespace Project.Game.UI.uGUI.Windows.News
{
	using Brineria.Game.UI.uGUI.UIComponents;
	using Project.Game.Services;

	public class SnButtonDataGroup : DataGroup<FeaturedItemRenderer, FeaturedItemEntity> {}
}
