/*
 * Extension checks that the craft context window uses to decide whether a job's counter is shown
 * and whether the job fits the active player's city time of day.
 */
using Brineria.Game.Jobs;

namespace Brineria.Game.UI.uGUI.Windows {
    public static class CraftContextExtensions {
        public static bool CanShowCount(this JobEntity job) {
            if (job == null) return false;

            // Hide wins over show when a job carries both tags.
            if (job.HasTag(GameTags.FORCE_HIDE_COUNTER)) 
                return false;

            if (job.HasTag(GameTags.FORCE_SHOW_COUNTER)) 
                return true;

            return job.ShowCounter() || job.HasTag(GameTags.FEEDING);
        }

        public static bool AllowedForThisTime(this JobEntity job) {
            // A missing job or player counts as allowed.
            if (job == null) return true;

            var player = GameService.ActivePlayer;
            if (player == null) return true;

            var dayTime = player.City.LocalTimeOfDay;
            return job.CanExistByDayTime(dayTime);
        }
    }
}
