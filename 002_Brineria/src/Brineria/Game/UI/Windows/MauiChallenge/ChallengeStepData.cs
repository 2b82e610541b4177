using Brineria.ResourceSystem;

namespace Brineria.Game.UI.Windows.MauiChallenge
{
	/// <summary>
	/// One step of the challenge's reward track: its reward icon and whether it is reached.
	/// </summary>
	public class ChallengeStepData
	{
		public AssetUri icon;
		public bool isReached;
	}
}
