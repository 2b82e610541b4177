// Stand-in for Fabric audio middleware (Tazman-Audio), plain: no sound is played.
namespace Fabric
{
	public enum EventAction
	{
		PlaySound,
		StopSound,
		Mute,
		UnMute,
		PostEvent,
		StopEvent,
		StopAllEvents,
		StopAllMusic
	}
}
