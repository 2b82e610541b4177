using System;

namespace Brineria.Game
{
	/// <summary>
	/// Gives the rules of a kind of challenge. No kind has its rules written yet, so every kind is
	/// refused.
	/// </summary>
	public static class ChallengeBehaviorFactory
	{
		public static ChallengeBehaviour Resolve(ChallengeType type)
		{
			throw new NotSupportedException("No challenge behaviour for " + type);
		}
	}
}
