using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRARIMEX.Utility
{
	/// <summary>
	/// Null-safe helpers over game objects and components: a missing or destroyed object is skipped
	/// or gives null.
	/// </summary>
	public static partial class UnityTools
	{
		public static ComponentTraverseByType TraverseComponentsByType(this Transform transform, Type type)
		{
			return new ComponentTraverseByType(transform, type);
		}

		public static void Activate(this GameObject gameObject, bool active)
		{
			if (gameObject && gameObject.activeSelf != active)
				gameObject.SetActive(active);
		}

		public static void Activate(this Component component, bool active)
		{
			if (component)
				Activate(component.gameObject, active);
		}

		/// <summary>
		/// False when there is no object to change.
		/// </summary>
		public static bool TrySetActive(this GameObject gameObject, bool active)
		{
			if (!gameObject)
				return false;

			if (gameObject.activeSelf != active)
				gameObject.SetActive(active);
			return true;
		}

		public static bool TrySetActive(this Component component, bool active)
		{
			return component && TrySetActive(component.gameObject, active);
		}

		public static bool GetActive(this GameObject gameObject)
		{
			return gameObject && gameObject.activeSelf;
		}

		public static bool Active(this GameObject gameObject)
		{
			return GetActive(gameObject);
		}

		public static bool TryEnable(this Behaviour behaviour, bool enabled)
		{
			if (!behaviour)
				return false;

			behaviour.enabled = enabled;
			return true;
		}

		public static bool GetEnabled(this Behaviour behaviour)
		{
			return behaviour && behaviour.enabled;
		}

		public static void TryLog(Exception exception)
		{
			if (exception != null)
				Debug.LogException(exception);
		}

		public static Transform TryTransform(this GameObject gameObject)
		{
			return gameObject ? gameObject.transform : null;
		}

		public static Transform TryTransform(this Component component)
		{
			return component ? component.transform : null;
		}

		public static Transform TryRootTransform(this Component component)
		{
			return component ? component.transform.root : null;
		}

		public static RectTransform TryRectTransform(this GameObject gameObject)
		{
			return TryTransform(gameObject) as RectTransform;
		}

		public static RectTransform TryRectTransform(this Component component)
		{
			return TryTransform(component) as RectTransform;
		}

		public static RectTransform RectTransform(this GameObject gameObject)
		{
			return gameObject.transform as RectTransform;
		}

		public static RectTransform RectTransform(this Component component)
		{
			return component.transform as RectTransform;
		}

		public static GameObject TryGameObject(this GameObject gameObject)
		{
			return gameObject ? gameObject : null;
		}

		public static GameObject TryGameObject(this Component component)
		{
			return component ? component.gameObject : null;
		}

		public static T TryComponent<T>(this GameObject gameObject) where T : class
		{
			return gameObject ? gameObject.GetComponent(typeof(T)) as T : null;
		}

		public static T TryComponent<T>(this Component component) where T : class
		{
			return component ? component.GetComponent(typeof(T)) as T : null;
		}

		public static T TryGetComponent<T>(this GameObject gameObject) where T : class
		{
			return TryComponent<T>(gameObject);
		}

		public static T TryGetComponent<T>(this Component component) where T : class
		{
			return TryComponent<T>(component);
		}

		public static Component GetComponentQuick(this Component component, Type type)
		{
			return component ? component.GetComponent(type) : null;
		}

		public static T GetComponentQuick<T>(this Component component) where T : class
		{
			return GetComponentQuick(component, typeof(T)) as T;
		}

		public static Component GetComponentQuick(this GameObject gameObject, Type type)
		{
			return gameObject ? gameObject.GetComponent(type) : null;
		}

		public static T GetComponentQuick<T>(this GameObject gameObject) where T : class
		{
			return gameObject ? gameObject.GetComponent(typeof(T)) as T : null;
		}

		/// <summary>
		/// The first component of the type on the transform or on one of its parents.
		/// </summary>
		public static Component GetComponentInParent(Transform transform, Type type, bool includeInactive)
		{
			for (var node = transform; node; node = node.parent)
			{
				if (!includeInactive && !node.gameObject.activeInHierarchy)
					continue;

				var component = node.GetComponent(type);
				if (component)
					return component;
			}

			return null;
		}

		public static T GetComponentInParentQuick<T>(Transform transform) where T : class
		{
			return GetComponentInParent(transform, typeof(T), true) as T;
		}

		/// <summary>
		/// Appends the components of the type found on root and below it to results.
		/// </summary>
		public static void GetComponentsInChildren(this Component root, Type type, bool includeInactive, IList results)
		{
			if (!root)
				return;

			foreach (var component in root.GetComponentsInChildren(type, includeInactive))
			{
				results.Add(component);
			}
		}

		public static void GetComponentsInChildrenOfType<T>(this Transform root, bool includeInactive, IList<T> results) where T : class
		{
			if (!root)
				return;

			foreach (var component in root.GetComponentsInChildren(typeof(T), includeInactive))
			{
				results.Add(component as T);
			}
		}

		public static void GetComponentsOfType<T>(Transform transform, IList<T> results) where T : class
		{
			if (!transform)
				return;

			foreach (var component in transform.GetComponents(typeof(T)))
			{
				results.Add(component as T);
			}
		}

		/// <summary>
		/// Gets the component, adding it first when the object has none, and hands it to
		/// initialize.
		/// </summary>
		public static T RequireComponent<T>(this GameObject gameObject, Action<T> initialize = null) where T : Component
		{
			var component = gameObject.GetComponent(typeof(T)) as T;
			if (!component)
				component = gameObject.AddComponent(typeof(T)) as T;

			if (initialize != null)
				initialize(component);
			return component;
		}

		public static T RequireComponent<T>(this Component owner, Action<T> initialize = null) where T : Component
		{
			return RequireComponent(owner.gameObject, initialize);
		}

		public static T Clone<T>(this T original) where T : Object
		{
			return original ? Object.Instantiate(original) : null;
		}

		/// <summary>
		/// A copy of source placed under parent.
		/// </summary>
		public static GameObject CloneTo(this GameObject source, GameObject parent)
		{
			if (!source)
				return null;

			return Object.Instantiate(source, parent ? parent.transform : null, false);
		}

		public static GameObject CloneTo(this GameObject source, Transform parent)
		{
			if (!source)
				return null;

			return Object.Instantiate(source, parent, false);
		}

		public static void AttachTo(this Transform child, Transform parent, bool worldPositionStays = true)
		{
			if (child)
				child.SetParent(parent, worldPositionStays);
		}

		/// <summary>
		/// The world-space move that Translate would make with delta in the given space; the
		/// transform itself is not moved.
		/// </summary>
		public static Vector3 Translation(Transform transform, Vector3 delta, Space space)
		{
			return space == Space.Self ? transform.TransformDirection(delta) : delta;
		}

		/// <summary>
		/// The world position of the rectangle's centre.
		/// </summary>
		public static Vector3 CenterPoint(this RectTransform rectTransform)
		{
			return rectTransform.TransformPoint(rectTransform.rect.center);
		}

		/// <summary>
		/// Runs action on each child, and with recursive on every transform below.
		/// </summary>
		public static void ForEach(this Transform transform, Action<Transform> action, bool recursive = false)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i);
				action(child);

				if (recursive)
					ForEach(child, action, true);
			}
		}

		/// <summary>
		/// The first transform below root, level by level, that matches; inactive children and
		/// what lies under them are skipped unless includeInactive.
		/// </summary>
		public static Transform FindByMatch(this Transform root, Predicate<Transform> match, bool includeInactive = false)
		{
			var queue = new Queue<Transform>();
			queue.Enqueue(root);

			while (queue.Count > 0)
			{
				var node = queue.Dequeue();
				for (int i = 0; i < node.childCount; i++)
				{
					var child = node.GetChild(i);
					if (!includeInactive && !child.gameObject.activeSelf)
						continue;

					if (match(child))
						return child;

					queue.Enqueue(child);
				}
			}

			return null;
		}

		public static Transform GetByName(this Transform root, string name, bool recursive = true)
		{
			if (!recursive)
			{
				for (int i = 0; i < root.childCount; i++)
				{
					var child = root.GetChild(i);
					if (child.name == name)
						return child;
				}
				return null;
			}
			return FindByMatch(root, t => t.name == name, true);
		}

		public static List<Transform> FindMany(this Transform root, Predicate<Transform> match)
		{
			var results = new List<Transform>();
			ForEach(root, x =>
			{
				if (match(x))
					results.Add(x);
			}, true);
			return results;
		}

		/// <summary>
		/// Follows the child names of path from root; null when a step is missing.
		/// </summary>
		public static Transform FindByPath(Transform root, string path, char separator)
		{
			var node = root;
			if (string.IsNullOrEmpty(path))
				return node;

			foreach (var name in path.Split(separator))
			{
				if (!node)
					return null;

				Transform next = null;
				for (int i = 0; i < node.childCount; i++)
				{
					if (node.GetChild(i).name == name)
					{
						next = node.GetChild(i);
						break;
					}
				}

				node = next;
			}

			return node;
		}

		/// <summary>
		/// The names from below root down to transform, joined by separator.
		/// </summary>
		public static string GetPathOf(Transform transform, Transform root, char separator)
		{
			var names = new List<string>();
			for (var node = transform; node && node != root; node = node.parent)
			{
				names.Add(node.name);
			}

			names.Reverse();
			return string.Join(separator.ToString(), names.ToArray());
		}

		/// <summary>
		/// The full scene path of the object, for logs.
		/// </summary>
		public static string GetHierarchy(this Component component)
		{
			if (!component)
				return "null";

			return GetPathOf(component.transform, null, '/');
		}

		/// <summary>
		/// Puts the transform at its parent's origin with no rotation and unit scale.
		/// </summary>
		public static void ResetLocalMatrix(this Transform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}

		public static string GetHierarchy(this GameObject gameObject)
		{
			if (!gameObject)
				return "null";

			return GetPathOf(gameObject.transform, null, '/');
		}

		/// <summary>
		/// Appends the colour as "#RRGGBBAA".
		/// </summary>
		public static void ToHex(Color color, StringBuilder text)
		{
			text.Append('#');
			AppendHex(color.r, text);
			AppendHex(color.g, text);
			AppendHex(color.b, text);
			AppendHex(color.a, text);
		}

		private static void AppendHex(float channel, StringBuilder text)
		{
			int value = Mathf.Clamp(Mathf.RoundToInt(channel * 255f), 0, 255);
			text.Append(value.ToString("X2"));
		}
	}
}
