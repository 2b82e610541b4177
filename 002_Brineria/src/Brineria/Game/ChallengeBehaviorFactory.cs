using System;
using Project.Core.Objects;

namespace Brineria.Game
{
	/// <summary>
	/// Gives the rules of a kind of challenge. The kinds the challenge manager keeps have theirs;
	/// any other kind is one the game has retired and is refused.
	/// </summary>
	public static class ChallengeBehaviorFactory
	{
		public static ChallengeBehaviour Resolve(ChallengeType type)
		{
			switch (type)
			{
				case ChallengeType.Maui:
					return new MauiChallengeBehaviour();
				case ChallengeType.Kakamora:
					return new KakamoraChallengeBehavior();
				case ChallengeType.OceanFest:
					return new OceanFestChallengeBehavior();
				default:
					throw new NotSupportedException("The game has retired the challenge kind " + type);
			}
		}
	}
}
