/*
 * Calls Main.Run once when the scene starts, then destroys its own game object if destroy is set.
 */
using UnityEngine;

namespace Brineria.Components
{
	public class EntryPoint : MonoBehaviour
	{

		// Use this for initialization
		public virtual void Start()
		{
			Main.Run ();
			if (destroy)
				Destroy (gameObject);
		}

		public bool destroy;
	}
}
