/*
 * Autonomous state that takes an NPC out of play. Initialize despawns its view and, for a
 * professional, removes its model from the active player's staff. Tick and Deinitialize do
 * nothing, and the base setup is not run.
 */
using Assets.Project.Game.Entity;
using Brineria.Game.AI;
using Brineria.Game.AI.Runtime;
using Promises;
using BRARIMEX.Extensions;

namespace Brineria.Game
{
    public class OceanTradeDisappearBehavior : AutonomousBehaviorDescription, IHaveFlowEntity
    {
        public OceanTradeDisappearBehavior(RuntimeNpc runtimeNpc)
            : base(runtimeNpc)
        {
        }

        public FlowEntity FlowEntity { get; set; }

        public override void Tick()
        {
            
        }

        public override void Initialize()
        {
            runtimeNpc.TryDespawnView();
            var runtimeProfessional = runtimeNpc as RuntimeProfessional;
            if (runtimeProfessional != null)
            {
                GameService.ActivePlayer.Staff.Profs.Remove(runtimeProfessional.model);
            }
        }

        public override void Deinitialize()
        {
        }

    }
}
