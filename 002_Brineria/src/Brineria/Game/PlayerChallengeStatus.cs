namespace Brineria.Game
{
	/// <summary>
	/// Names callers give a challenge's status. A challenge with no tasks has none: its status
	/// reads Disabled, which None, NONE and Unknown all stand for.
	/// </summary>
	public static class PlayerChallengeStatus
	{
		public const ChallengeStatus None = ChallengeStatus.Disabled;
		public const ChallengeStatus NONE = ChallengeStatus.Disabled;
		public const ChallengeStatus Unknown = ChallengeStatus.Disabled;
	}
}
