using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// The purpose is to notify remote events that relay on MonoBehaviour callbacks.
	/// </summary>
	public class TransformEvents : ComponentEvents
	{
		/// <summary>
		/// Unity calls this when this transform's parent changes; remote subscribers of the object
		/// are told about it.
		/// </summary>
		public void OnTransformParentChanged()
		{
			RemoteEventSystem.NotifyTransformParentChanged(gameObject);
		}
	}
}
