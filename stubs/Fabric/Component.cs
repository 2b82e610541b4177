// Stand-in for Fabric audio middleware (Tazman-Audio), plain: no sound is played.
using UnityEngine;

namespace Fabric
{
	public class Component : MonoBehaviour
	{
		public bool Mute { get; set; }
	}
}
