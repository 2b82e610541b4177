/*
 * Bound to chest-launch events and registered with the factory, but its Execute ignores the event
 * and does nothing.
 */
using Brineria.Game.Actions;
using Brineria.MVCS;

namespace Brineria.Game.Commands
{
    public class ChestLaunchedCommand : EventCommand<PlayerChestEvent>
    {
        static ChestLaunchedCommand()
        {
            BRARIMEX.Factory.Initialize(typeof(ChestLaunchedCommand), () => new ChestLaunchedCommand());
        }

        public override void Execute(IEvent evt, PlayerChestEvent data)
        {
        }
    }
}
