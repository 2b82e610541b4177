/*
 * A UI window whose contents come from a QuestCompleteWindowData.
 */
using Brineria.Game.UI.Data;
using Brineria.UI;
using Brineria.Game.UI.Data;

namespace Brineria.Game.UI
{
	public interface IQuestCompleteWindow : IUIWindow
	{
		QuestCompleteWindowData Data { get; }
	}
}
