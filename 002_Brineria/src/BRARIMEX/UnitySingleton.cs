/*
 * Base for MonoBehaviours that expose one registered instance of T through Single, which is null
 * until some instance wakes. The first instance to Awake claims the slot; later ones log an error
 * naming their hierarchy and stay alive unregistered. Subclasses overriding Awake or OnDestroy
 * need to call the base to take part.
 */
namespace BRARIMEX
{
	using UnityEngine;
	using BRARIMEX.Utility;

	//=====================================================================================================================
	// UnitySingleton
	//=====================================================================================================================
	public abstract class UnitySingleton<T> : MonoBehaviour where T : UnitySingleton<T>
	{
		public static T Single
		{
			get { return single; }
		}

		//------
		public virtual void Awake()
		{
			if ( single == null )
			{
				single = this as T;
			}
			else
			{
				Debug.LogError(string.Format("UnitySingleton: the duplicate instance of {0} on {1}", typeof(T), this.GetHierarchy()));
			}
		}

		public virtual void OnDestroy()
		{
			// Clears the slot only when the instance that holds it is destroyed.
			if ( single == this )
			{
				single = null;
			}
		}

		protected static T single;
	}
}
