namespace Brineria.Game
{
	/// <summary>
	/// What a sound event does to its sound.
	/// </summary>
	public enum SfxEventAction
	{
		Play,
		Stop,
		FadeIn,
		FadeOut,
		Mute,
		UnMute
	}
}
