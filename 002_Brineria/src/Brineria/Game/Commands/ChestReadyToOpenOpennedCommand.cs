/*
 * Reacts to a chest event by telling the NPC shortcuts to stop their chest activity; the event
 * data itself is not read.
 */
using Brineria.Game.Actions;
using Brineria.MVCS;

namespace Brineria.Game.Commands
{
    public class ChestReadyToOpenOpennedCommand : EventCommand<PlayerChestEvent>
    {
        static ChestReadyToOpenOpennedCommand()
        {
            BRARIMEX.Factory.Initialize(typeof(ChestReadyToOpenOpennedCommand), () => new ChestReadyToOpenOpennedCommand());
        }

        public override void Execute(IEvent evt, PlayerChestEvent data)
        {
            NpcCityManager.NpcShortcuts.StopMauiChestStuff();
        }
    }
}
