using Brineria.Game.Jobs;
using Brineria.Game.Quests;
using Brineria.Game.Trades;

namespace Brineria.Game
{
	/// <summary>
	/// The Oceanfest challenge's rules: each step is one trade, the next step starts once the
	/// reward of the last is collected, and IntroPlayed keeps its intro dialog to one showing.
	/// </summary>
	public class OceanFestChallengeBehavior : ChallengeBehaviour
	{
		const string INTRO_PLAYED = "intro";

		public bool IntroPlayed
		{
			get { return Challenge.Extra[INTRO_PLAYED].AsBool(false); }
			set { Challenge.Extra[INTRO_PLAYED] = value; }
		}

		public override IChallangeTools Tools
		{
			get { return OceanFestChallngeTools.Mono; }
		}

		public JobEntity GetTrade()
		{
			return OceanFestChallngeTools.Mono.GetTrade(Challenge.StepConfig);
		}

		public override bool CanStart()
		{
			return base.CanStart() && Challenge.CurrentStep < Challenge.Config.steps.size;
		}

		public override void StopChallengeHandler()
		{
			base.StopChallengeHandler();
			Challenge.SetCurrentStep(Challenge.CurrentStep + 1);
		}

		public override PlayerProf GetAssignedProf(bool safe)
		{
			return ChallengeTools.Mono.GetProf(GameConstants.OCEANFEST_EVENT_PROF_ID, safe);
		}
	}
}
