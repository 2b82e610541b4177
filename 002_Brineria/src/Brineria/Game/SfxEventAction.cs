namespace Brineria.Game
{
	/// <summary>
	/// What a sound event does to its sound. SfxFabricController reads 1 and 2 as post and stop
	/// and 3 and 4 as its stop-all actions; 0 does nothing.
	/// </summary>
	public enum SfxEventAction
	{
		Play = 1,
		Stop = 2,
		FadeIn = 5,
		FadeOut,
		Mute,
		UnMute
	}
}
