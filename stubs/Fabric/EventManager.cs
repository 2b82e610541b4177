// Stand-in for Fabric audio middleware (Tazman-Audio), plain: no sound is played.
using UnityEngine;

namespace Fabric
{
	/// <summary>
	/// Present only when a scene holds one; posted events are accepted and dropped.
	/// </summary>
	public class EventManager : MonoBehaviour
	{
		public static EventManager Instance { get; private set; }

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

		public virtual bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
		{
			return Instance == this && !string.IsNullOrEmpty(eventName);
		}
	}
}
