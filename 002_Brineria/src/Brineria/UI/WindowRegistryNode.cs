/*
 * Registers IUIWindow components into WindowRegistry.Mono at Awake and then destroys itself, so
 * the scan runs once. Its own GameObject and each entry of remotes are scanned, each with its own
 * includeChildren choice.
 */
using UnityEngine;

using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Brineria.UI {
	public class WindowRegistryNode : MonoBehaviour {
		[System.Serializable]
		public struct RemoteObject {
			public GameObject gameObject;
			public bool includeChildren;
		}

		public bool includeChildren;
		
		public RemoteObject[] remotes;
		
		protected virtual void Awake() {
			Execute();
			UnityExtensions.Destroy(this, false);
		}
		
		public void Execute() {
			var go = gameObject;
			
			Process(go, includeChildren);
			
			if (remotes == null) { return; }
			
			for (int i = 0, iLen = remotes.Length; i < iLen; i++) {
				var remote = remotes [i];
				
				Process(remote.gameObject, remote.includeChildren);
			}
		}
		
		public static void Process(GameObject gameObject, bool includeChildren) {
			if (gameObject == null) { return; }
			
			if (includeChildren) {
				var lazyWindows = ListPool<object>.Lazy.Get();			
				UnityTools.GetComponentsInChildren(gameObject.transform, typeof(IUIWindow), true, lazyWindows);
				
				for (int i = 0, iLen = lazyWindows.Count; i < iLen; i++) {
					Process(lazyWindows[i] as Component);                   
				}
			
				// The pooled list goes back to ListPool once every found window is handled.
				ListPool<object>.Lazy.Return(lazyWindows);
			}
			else {
				// Without includeChildren only direct children are checked, with one
				// GetComponentQuick lookup each; the object itself is not.
				var itr = gameObject.transform.GetEnumerator();

				while (itr.MoveNext()) {
					var child = itr.Current as Transform;
					var childWindow = child.GetComponentQuick(typeof(IUIWindow));

					Process(childWindow);
				}
			}
		}
		
		public static void Process(Component component) {
			var behav = component as Behaviour;
			
			// Disabled Behaviours are skipped; components that are not Behaviours are registered
			// whenever they implement IUIWindow, and a null component adds nothing.
			if (behav != null && !behav.enabled) { return; }
			
			IUIWindow uiWindow = component as IUIWindow;
			
			if (uiWindow != null) {
				WindowRegistry.Mono.Add(uiWindow);
			}
		}
	}
}
