// Stand-in for Fabric audio middleware (Tazman-Audio), plain: no sound is played.
using UnityEngine;

namespace Fabric
{
	public class AudioComponent : Component
	{
		public AudioSource AudioSource
		{
			get { return GetComponent<AudioSource>(); }
		}
	}
}
