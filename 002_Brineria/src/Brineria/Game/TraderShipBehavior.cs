/*
 * Passive behavior for a trader riding a ship: each tick does nothing, and focus is forwarded to
 * the ship's current behavior, so focusing the trader acts like focusing the ship.
 */
using Brineria.Game.AI;
using Brineria.Game.AI.Runtime;

namespace Brineria.Game {
    public class TraderShipBehavior : AutonomousBehaviorDescription {
        public readonly RuntimeTransport runtimeTransport;

        public TraderShipBehavior(RuntimeNpc runtimeNpc, RuntimeTransport runtimeTransport) : base(runtimeNpc) {
            this.runtimeTransport = runtimeTransport;
        }
        
        public override bool FocusOverriden() {
            return true;
        }

        public override void ProcessFocus() {
            base.ProcessFocus();
            runtimeTransport.BehaviorController.CurrentBehavior.ProcessFocus();
        }

        public override void Initialize() {}

        public override void Tick() {}

        public override void Deinitialize() {}
    }
}
