using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// The purpose is to notify remote events that relay on MonoBehaviour callbacks. Events: OnDestroy.
	/// </summary>
	public class RemoteEventEmitter : MonoBehaviour
	{
		/// <summary>
		/// Called by Unity's game life cycle callback.
		/// </summary>
		protected void OnDestroy()
		{
			// When game object is destroyed and it contains remote components.
			RemoteEventSystem.NotifyGameObjectDestroy(gameObject);
		}
	}
}
