/*
 * Writes the progress and metadata of a player challenge as route tokens: the type name, task
 * counts and percentages, a one-based step and step progress, the start date, the reward and the
 * time left. Special orders also get free chest slots, and the assigned prof adds a relationship
 * level. The timer, start date, storage and prof are each checked for null, and their keys are
 * left out when missing.
 */
using System;

using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.IO;
using BRARIMEX.Collections;

using Brineria.Game.Jobs;
using Brineria.Game.Trades;

namespace Brineria.Game.Routing
{
    public class PlayerChallengeTokenizer : Tokenizer<PlayerChallenge>
    {
        public PlayerChallengeTokenizer():base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerChallenge challenge, IRouteValues tokens)
        {
            Player player = challenge.Player;
            // A challenge with no active task list counts as zero tasks, which also makes the
            // completion percentage 0 instead of dividing by zero.
            int activeTasks = challenge.ActiveTasks != null ? challenge.ActiveTasks.size : 0;
            float completedTasks = challenge.CompleteTasksCount;
            tokens[GameTokens.CHALLENGE_TYPE] = new PackValue(GetChallengeType(challenge));
            tokens[GameTokens.CHALLENGE_TASKS_COUNT] = new PackValue(activeTasks);
            tokens[GameTokens.CHALLENGE_TASKS_LEFT] = new PackValue(activeTasks - completedTasks);
            // Example: with 3 of 4 tasks complete this gives Round(100 * 3 / 4) = 75.
            tokens[GameTokens.CHALLENGE_COMPLETE_TASKS] = new PackValue(activeTasks > 0 ? BRARIMEXMath.Round(100.0f * completedTasks / activeTasks) : 0.0f);
            // The progress is scaled by 100 before rounding, so a progress of 0.5 becomes 50.
            tokens[GameTokens.CHALLENGE_COMPLETE_SUBTASKS] = new PackValue(BRARIMEXMath.Round(challenge.ActiveTasksProgress * 100));
            // CurrentStep is zero-based and the token is one-based, so step 0 shows as 1.
            tokens[GameTokens.CHALLENGE_STEP] = new PackValue(challenge.CurrentStep + 1);
            tokens[GameTokens.CHALLENGE_STEP_PROGRESS] = new PackValue(GetChallengeStepProgress(challenge));
            TimeSpan? duration = ChallengeTools.Mono.ChallengeStartDate(challenge.Config);
            if (duration != null)
            {
                tokens[GameTokens.CHALLENGE_START_DATE] = new PackValue(GameTokens.GetFormatedUnixTime(duration.Value));
            }
            tokens[GameTokens.REWARD] = new PackValue(GameTokenFormat.Full.FormatReward(challenge));
            if (challenge.Timer != null)
            {
                tokens[GameTokens.TIME_LEFT] = new PackValue(challenge.Timer.TimeLeft);
            }

            if (challenge.Type == ChallengeType.SpecialOrder)
            {
                PlayerStorage chest = player.Inventory.GetStorage(3);
                if (chest != null)
                {
                    // Free slots are the storage capacity minus the player's current chest count,
                    // and the key is left out when that storage is missing.
                    tokens[GameTokens.CHEST_FREE_SLOTS] = new PackValue(chest.Capacity - player.Chests.chests.size);
                }
            }

            PlayerProf prof = challenge.Behaviour.GetAssignedProf(false);
            if(prof != null)
            {
                tokens[GameTokens.CHALLANGE_RELATIONSHIP_LEVEL] = new PackValue(prof.Proficiency.Level);
            }

        }

        private static int GetChallengeStepProgress(PlayerChallenge challenge)
        {
            MauiChallengeBehaviour behaviour = challenge.Behaviour as MauiChallengeBehaviour;
            if (behaviour != null)
            {
                // Progress is shifted to be one-based, and a behaviour that is not a
                // MauiChallengeBehaviour reports 0.
                return behaviour.Progress+1;
            }
            return 0;
        }

        private static string GetChallengeType(PlayerChallenge value)
        {
            
            string type = GameTokens.GetChallengeType(value.Type);
            // Falls back to "unknown" when the type has no name mapping, so this token is never
            // null.
            return type ?? "unknown";
        }
    }
}
