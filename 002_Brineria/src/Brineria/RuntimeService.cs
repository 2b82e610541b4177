using System.Collections;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// MonoBehaviour based service to update the Runtime instance.
	/// </summary>
	[ExecuteInEditMode]
	public class RuntimeService : MonoBehaviour
	{
		/// <summary>
		/// Interval in milliseconds between leak sweeps, so 15000 means one sweep about every 15
		/// seconds.
		/// </summary>
		public static int removeLeaksDelay = 15000;

		/// <summary>
		/// Current runtime instance.
		/// </summary>
		protected Runtime instance;

		protected BRARIMEX.NativeStopwatch stopwatch;

		/// <summary>
		/// Creates a new instance of the service.
		/// </summary>
		internal static RuntimeService Create(Runtime instance)
		{
			var gameObject = new GameObject("#runtime");
			// The service lives across scene loads, so Runtime events go on firing after a scene
			// change.
			GameObject.DontDestroyOnLoad(gameObject);

			var result = gameObject.AddComponent<RuntimeService>();
			result.instance = instance;
			// The end-of-frame pump is started here rather than in Start, so it runs from the
			// first frame the service exists.
			result.StartCoroutine(new EndOfFrame(instance));
			return result;
		}

		public void Start()
		{
			// The first leak sweep is timed from Start, not from when the service was created.
			stopwatch.Restart();
		}

		public void Update()
		{
			instance.Notify(Runtime.EventType.Update);
		}

		/// <summary>
		/// Calls runtime instance's Notify() method to redirect the call. 
		/// It's executed every frame by Unity's game life cycle callback.
		/// </summary>
		public void LateUpdate()
		{
			instance.Notify(Runtime.EventType.LateUpdate);

			// Keeps returning until more than removeLeaksDelay milliseconds have passed since the
			// last restart.
			if (stopwatch.CompareByMilliseconds(removeLeaksDelay) <= 0)
				return;

			instance.RemoveLeaks();
			stopwatch.Restart();
		}

		/// <summary>
		/// Calls runtime instance's Notify() method to redirect the call.  It's executed every frame by Unity's game life cycle callback.
		/// </summary>
		public void FixedUpdate()
		{
			instance.Notify(Runtime.EventType.FixedUpdate);
		}

		/// <summary>
		/// Calls native instance's NotifyFocus() method to redirect the call.  It's executed every frame by Unity's game life cycle callback.
		/// </summary>
		public void OnApplicationFocus(bool focus)
		{
			instance.NotifyFocus(focus);
		}

		/// <summary>
		/// Calls runtime instance's NotifyPause() method to redirect the call. It's executed every frame by Unity's game life cycle callback.
		/// </summary>
		public void OnApplicationPause(bool pause)
		{
			instance.NotifyPause(pause);
		}

		/// <summary>
		/// Calls runtime instance's Notify() method to redirect the call.  It's executed every frame by Unity's game life cycle callback.
		/// </summary>
		public void OnApplicationQuit()
		{
			// Quit is sent only once; clearing the instance prevents a second notification.
			if (instance != null)
			{
				instance.Notify(Runtime.EventType.Quit);
				instance = null;
			}

			gameObject.Destroy();
		}

		/// <summary>
		/// Nothing for now.
		/// </summary>
		public void OnDestroy()
		{ }

		protected sealed class EndOfFrame : IEnumerator
		{
			private readonly Runtime _instance;
			private bool _initialized;

			public EndOfFrame(Runtime instance)
			{
				_instance = instance;
			}

			/// <summary>
			/// One shared WaitForEndOfFrame is reused every frame so no new instance is allocated.
			/// </summary>
			static readonly WaitForEndOfFrame instruction = new WaitForEndOfFrame();

			#region IEnumerator implementation

			public bool MoveNext()
			{
				// Unity calls MoveNext once when the coroutine starts, before any yield, so that
				// first call is skipped and the rest come after each WaitForEndOfFrame.
				if (_initialized)
				{
					_instance.Notify(Runtime.EventType.EndOfFrame);
				}
				else _initialized = true;

				// Never finishes, so the coroutine lives as long as the service's GameObject.
				return true;
			}

			public void Reset()
			{ }

			public object Current
			{
				get { return instruction; }
			}
			#endregion
		}
	}
}
