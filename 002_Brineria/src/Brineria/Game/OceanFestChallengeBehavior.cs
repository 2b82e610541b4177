using Brineria.Game.Jobs;

namespace Brineria.Game
{
	/// <summary>
	/// The Oceanfest challenge's rules: the trade of the current step, and IntroPlayed, which keeps
	/// its intro dialog to one showing.
	/// </summary>
	public abstract class OceanFestChallengeBehavior : ChallengeBehaviour
	{
		public bool IntroPlayed { get; set; }

		public abstract JobEntity GetTrade();
	}
}
