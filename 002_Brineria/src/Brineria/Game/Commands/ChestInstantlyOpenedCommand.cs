/*
 * Shows the rewards splash for a chest that was opened instantly. If the splash is already active
 * it is only updated to the chest's state. Otherwise a request is queued in the window system's
 * queue with priority -1000, and that queue entry is completed only when the splash raises its
 * close event.
 */
using Brineria.Collections;
using Brineria.Game.Actions;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using BRARIMEX;

namespace Brineria.Game.Commands
{
    public class ChestInstantlyOpenedCommand : EventCommand<PlayerChest>
    {
        static ChestInstantlyOpenedCommand()
        {
            BRARIMEX.Factory.Initialize(typeof(ChestInstantlyOpenedCommand), () => new ChestInstantlyOpenedCommand());
        }

        public override void Execute(IEvent evt, PlayerChest chest)
        {
            RewardsSplash window = WindowService.RewardsSplash;
            // Updating the open splash in place avoids queueing a second splash behind the one on
            // screen.
            if (window.isActiveAndEnabled)
            {
                window.SetChestState(chest);
                return;
            }
            var obj = new GameQueueObject();
            obj.Priority = -1000;
            obj.Context = WindowService.RewardsSplash;
            obj.Func = x => 
            {
                window.SetChestState(chest);
                window.Focus();
                window.ToFront();
                // Completing x when the splash closes marks this queue entry as done.
                window.Events.AddEvent(uGUIObject.EVENT_CLOSE, d => x.Complete(), EventList.Extra.YOLO);
            };
            Brineria.UI.WindowSystem.Mono.Queue.Enqueue(obj);
        }
    }
}
