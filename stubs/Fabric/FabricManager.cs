// Stand-in for Fabric audio middleware (Tazman-Audio), plain: no sound is played.
using UnityEngine;

namespace Fabric
{
	/// <summary>
	/// Present only when a scene holds one; its children carry the audio group components.
	/// </summary>
	public class FabricManager : MonoBehaviour
	{
		public static FabricManager Instance { get; private set; }

		protected virtual void Awake()
		{
			if (Instance == null)
				Instance = this;
		}

		protected virtual void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}
	}
}
