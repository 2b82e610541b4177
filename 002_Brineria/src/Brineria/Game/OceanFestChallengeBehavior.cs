using Brineria.Game.Jobs;

namespace Brineria.Game
{
	/// <summary>
	/// The rules of the Ocean Fest challenge as its screens call them: the trade the challenge
	/// currently asks for, and whether the trader's intro dialog has been played.
	/// </summary>
	public abstract class OceanFestChallengeBehavior : ChallengeBehaviour
	{
		public bool IntroPlayed { get; set; }

		public abstract JobEntity GetTrade();
	}
}
