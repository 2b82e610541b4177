/*
 * Bundles a player's job with the decor and waypoint it runs on during play.
 */
namespace Brineria.Game.Jobs {
    using Game.Config;
    using Game.Waypoints;

    public class RuntimeJob {
        public PlayerJob playerJob;
        public Decor     decor;
        public Waypoint waypoint;

        public RuntimeJob(PlayerJob playerJob, Decor decor, Waypoint waypoint) {
            this.decor = decor;
            this.playerJob = playerJob;
            this.waypoint = waypoint;
        }

        /// <summary>
        /// Dereferences the job, the waypoint interaction and the building chain, so all of them
        /// must be resolvable.
        /// </summary>
        public override string ToString() {
            return string.Format("Job ID {0} with interaction {1} on building {2}",
                playerJob.JobEntity.ID,
                waypoint.Interaction.animation,
                playerJob.Building.Building.Name);
        }
    }
}
