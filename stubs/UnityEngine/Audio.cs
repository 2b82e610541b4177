// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		public bool mute { get; set; }

		public void PlayOneShot(AudioClip clip)
		{
		}
	}
}
