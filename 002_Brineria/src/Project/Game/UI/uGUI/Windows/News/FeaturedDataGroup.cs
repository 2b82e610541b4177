/*
 * Lays out featured entries, one FeaturedItemRenderer per FeaturedItemEntity.
 */
namespace Project.Game.UI.uGUI.Windows.News
{
	using Brineria.Game.UI.uGUI.UIComponents;
	using Project.Game.Services;

	public class FeaturedDataGroup : ConstDataGroup<FeaturedItemRenderer, FeaturedItemEntity> {}
}
