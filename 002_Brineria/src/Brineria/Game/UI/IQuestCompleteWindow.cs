using Brineria.UI;

namespace Brineria.Game.UI
{
	public interface IQuestCompleteWindow : IUIWindow
	{
	}
}
