using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// Special class because it requires OnTrigger[Enter/Stay/Exit] callbacks. It's small overheads intead od having onTriggerStay on generic classes.
	/// </summary>
	public sealed class PhysicsEvents : TransformEvents
	{


		public void Start()
		{
			// Clears leftover velocity on the first frame when a Rigidbody is present; if none is
			// present, nothing happens.
			var rigidbody = gameObject.TryComponent<Rigidbody>();

			if (rigidbody)
				rigidbody.velocity = Vector3.zero;
		}

		public void OnTriggerEnter(Collider other)
		{
			RemoteEventSystem.NotifyTriggerEnter(gameObject, other);
		}

		/// <summary>
		/// Unity calls this on every physics step while the overlap lasts, which is why it sits
		/// only on this class.
		/// </summary>
		public void OnTriggerStay(Collider other)
		{
			RemoteEventSystem.NotifyTriggerStay(gameObject, other);
		}

		public void OnTriggerExit(Collider other)
		{
			RemoteEventSystem.NotifyTriggerExit(gameObject, other);
		}
	}
}
