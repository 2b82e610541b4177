/*
 * Closes the quest hint UI whenever a HideQuestHintEvent arrives; the event's data is not read.
 */
using Brineria.MVCS;
using Brineria.UI;

namespace Brineria.Game.Commands
{
    public class HideQuestHintCommand : EventCommand<HideQuestHintEvent>
    {
        static HideQuestHintCommand()
        {
            BRARIMEX.Factory.Initialize(typeof(HideQuestHintCommand), () => new HideQuestHintCommand());
        }

        public override void Execute(IEvent evt, HideQuestHintEvent data)
        {
            WindowService.TaskHintUI.Close(true);
        }
    }
}
