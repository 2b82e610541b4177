using Brineria.Game.Quests;
using Brineria.Game.Trades;

namespace Brineria.Game
{
	/// <summary>
	/// The Maui challenge's rules: Progress counts the challenges collected in the current step,
	/// which holds as many as its duration, and a step shows its first reward.
	/// </summary>
	public class MauiChallengeBehaviour : ChallengeBehaviour
	{
		const string PROGRESS = "progress";

		public int Progress
		{
			get { return Challenge.Extra[PROGRESS].AsInt32(0); }
			set { Challenge.Extra[PROGRESS] = value; }
		}

		public override IChallangeTools Tools
		{
			get { return MauiChallengeTools.Mono; }
		}

		public override void StopChallengeHandler()
		{
			base.StopChallengeHandler();
			Progress++;
			if (Progress >= Challenge.StepConfig.duration)
			{
				Progress = 0;
				Challenge.SetCurrentStep(Challenge.CurrentStep + 1);
			}
		}

		public override PlayerProf GetAssignedProf(bool safe)
		{
			return ChallengeTools.Mono.GetProf(GameConstants.MAUI_PROF_ID, safe);
		}

		public static GameEntity GetRewardView(ChallengeStepConfig step)
		{
			if (step == null || step.reward == null || step.reward.size <= 0)
			{
				return GameEntity.Void;
			}

			return step.reward[0].entity;
		}
	}
}
