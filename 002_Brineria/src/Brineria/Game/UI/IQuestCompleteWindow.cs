using Brineria.Game.UI.Data;
using Brineria.UI;

namespace Brineria.Game.UI
{
	public interface IQuestCompleteWindow : IUIWindow
	{
		QuestCompleteWindowData Data { get; }
	}
}
