/*
 * Registers UI objects into the shared registry on Awake, from this object and from each listed
 * remote, then destroys this component. Unassigned remotes are skipped.
 */
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.UI
{
	public class uGUIRegistryNode : MonoBehaviour
	{
		[System.Serializable]
		public struct RemoteObject
		{
			public GameObject gameObject;
			public bool includeChildren;
		}

		public bool includeChildren = false;
		public RemoteObject[] remotes;
		
		protected virtual void Awake()
		{
			Execute();

			UnityExtensions.Destroy(this, false);
		}

		public void Execute()
		{
			Process(gameObject, includeChildren);
			if (remotes == null)
			{
				return;
			}

			for (int i = 0, count = remotes.Length; i < count; i++)
			{
				var remote = remotes[i];
				var obj = remote.gameObject;
				var children = remote.includeChildren;

				Process(obj, children);
			}
		}

		public static void Process(GameObject gameObject, bool includeChildren)
		{
			if (gameObject == null)
			{
				return;
			}

			// With includeChildren the hierarchy is searched through a pooled list that is
			// returned afterwards; without it only the transform's direct children are checked,
			// one component each, so the root object itself is not.
			if (includeChildren)
			{
				var components = ListPool<object>.Lazy.Get();

				gameObject.transform.GetComponentsInChildren(typeof(uGUI.uGUIObject), true, components);
				for (int i = 0, count = components.Count; i < count; i++)
				{
					Process(components[i] as uGUI.uGUIObject);
				}

				ListPool<object>.Lazy.Return(components);
			}
			else
			{
				var enumerator = gameObject.transform.GetEnumerator();
				while (enumerator.MoveNext())
				{
					Process((enumerator.Current as Transform).GetComponentQuick(typeof(uGUI.uGUIObject)) as uGUI.uGUIObject);
				}
			}
		}

		public static void Process(uGUI.uGUIObject uiObject)
		{
			// Disabled or destroyed objects are not registered.
			if (uiObject && uiObject.enabled)
			{
				uGUIRegistry.Mono.Add(uiObject);
			}
		}
	}
}
