using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// The purpose is to notify remote events that relay on MonoBehaviour callbacks. Events: OnEnable, OnDisable.
	/// </summary>
	public class ComponentEvents : RemoteEventEmitter
	{
		/// <summary>
		/// Unity calls this when the component or its GameObject becomes enabled, and it notifies
		/// every remote subscriber of that object.
		/// </summary>
		public void OnEnable()
		{
			RemoteEventSystem.NotifyGameObjectEnable(gameObject);
		}

		public void OnDisable()
		{
			RemoteEventSystem.NotifyGameObjectDisable(gameObject);
		}

	}
}
