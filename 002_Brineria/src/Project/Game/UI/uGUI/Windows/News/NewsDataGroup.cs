/*
 * Holds news entries, one NewsItemRenderer per NewsItemEntity.
 */
namespace Project.Game.UI.uGUI.Windows.News
{
	using Brineria.Game.UI.uGUI.UIComponents;
	using Project.Game.Services;

	public class NewsDataGroup : DataGroup<NewsItemRenderer, NewsItemEntity> {}
}
