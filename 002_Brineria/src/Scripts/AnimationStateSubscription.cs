namespace Scripts
{
	/// <summary>
	/// How a wait for an animation matches the name it is given.
	/// </summary>
	public static class AnimationStateSubscription
	{
		public enum NameCheckPolicy
		{
			/// <summary>The state is named exactly so.</summary>
			Equals,
			/// <summary>The state is one of the controller's clips whose name contains the text.</summary>
			Contains,
		}
	}
}
