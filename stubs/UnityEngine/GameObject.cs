// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_DontDestroyOnLoad;
		internal bool m_IsAsset;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			var transform = new Transform();
			transform.m_GameObject = this;
			transform.m_Awoken = true;
			m_Components.Add(transform);
			EngineLoop.AddGameObject(this);
			if (components != null)
			{
				foreach (Type type in components) AddComponent(type);
			}
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// The layer is stored without a range check in this stub, whereas Unity logs an error for
		/// a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted here and null becomes Untagged, whereas Unity throws for a
			// tag that is not defined in its Tag Manager.
			set { m_Tag = value ?? "Untagged"; }
		}

		/// <summary>
		/// A tag that is not defined simply gives false here; Unity also logs an error for it.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_Active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_Active || m_IsAsset) return false;
				Transform parent = transform.m_Parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			if (was != activeInHierarchy) EngineLoop.ChangeActive(this, !was);
		}

		internal void MakeAsset()
		{
			m_IsAsset = true;
			EngineLoop.RemoveGameObject(this);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Gives a bare GameObject named after the type, with only its Transform; Unity's
			// primitive also gets a MeshFilter, a MeshRenderer and a matching collider.
			return new GameObject(type.ToString());
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType.IsInstanceOfType(transform)) return null;
				return transform.ReplaceWith((Transform)Activator.CreateInstance(componentType, true));
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && GetComponent(required) == null) AddComponent(required);
				}
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			component.m_GameObject = this;
			m_Components.Add(component);
			if (activeInHierarchy && !EngineLoop.Suspended) EngineLoop.Awaken(component, true);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T t) return t;
			}
			return default(T);
		}

		public Component[] GetComponents(Type type)
		{
			var result = new List<Component>();
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c)) result.Add(c);
			}
			return result.ToArray();
		}

		public void GetComponents(Type type, List<Component> results)
		{
			results.Clear();
			results.AddRange(GetComponents(type));
		}

		public T[] GetComponents<T>()
		{
			var result = new List<T>();
			GetComponents(result);
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
			{
				if (c is T t) results.Add(t);
			}
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var result = new List<Component>();
			CollectInChildren(this, includeInactive, c => type.IsInstanceOfType(c), result);
			return result.ToArray();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var result = new List<T>();
			GetComponentsInChildren(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			var found = new List<Component>();
			CollectInChildren(this, includeInactive, c => c is T, found);
			foreach (Component c in found) results.Add((T)(object)c);
		}

		public void GetComponentsInChildren<T>(Type type, bool includeInactive, List<T> results)
		{
			results.Clear();
			foreach (Component c in GetComponentsInChildren(type, includeInactive)) results.Add((T)(object)c);
		}

		static void CollectInChildren(GameObject go, bool includeInactive, Func<Component, bool> match, List<Component> result)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
			{
				if (match(c)) result.Add(c);
			}
			foreach (Transform child in go.transform.m_Children)
			{
				CollectInChildren(child.gameObject, includeInactive, match, result);
			}
		}

		public T GetComponentInParent<T>()
		{
			T[] all = GetComponentsInParent<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			Component[] all = GetComponentsInParent(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			T[] all = GetComponentsInParent<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			var result = new List<Component>();
			for (Transform t = transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.m_Components)
				{
					if (type.IsInstanceOfType(c)) result.Add(c);
				}
			}
			return result.ToArray();
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var result = new List<T>();
			GetComponentsInParent(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			foreach (Component c in GetComponentsInParent(typeof(Component), includeInactive))
			{
				if (c is T t) results.Add(t);
			}
		}

		public void GetComponentsInParent<T>(Type type, bool includeInactive, List<T> results)
		{
			results.Clear();
			foreach (Component c in GetComponentsInParent(type, includeInactive)) results.Add((T)(object)c);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineLoop.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.m_Parent)
			{
				received |= EngineLoop.SendMessage(t.gameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			if (!go.activeInHierarchy) return false;
			bool received = EngineLoop.SendMessage(go, methodName, parameter);
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				received |= Broadcast(child.gameObject, methodName, parameter);
			}
			return received;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in EngineLoop.AllGameObjects())
				{
					if (go.name != parts[0] || (rooted && go.transform.m_Parent != null)) continue;
					Transform found = go.transform.Find(parts[1]);
					if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			bool active = activeInHierarchy;
			Transform parent = transform.m_Parent;
			DestroyTree(active);
			if (parent != null) parent.m_Children.Remove(transform);
			transform.m_Parent = null;
		}

		void DestroyTree(bool active)
		{
			if (active)
			{
				foreach (Component c in m_Components.ToArray()) c.OnActiveChanged(false);
			}
			foreach (Transform child in transform.m_Children.ToArray())
			{
				child.gameObject.DestroyTree(active && child.gameObject.m_Active);
			}
			foreach (Component c in m_Components.ToArray())
			{
				if (c.m_Awoken && !(c is Transform)) EngineLoop.SendLifecycle(c, "OnDestroy");
				EngineLoop.Unregister(c);
				c.m_Destroyed = true;
			}
			m_Destroyed = true;
			EngineLoop.RemoveGameObject(this);
		}
	}
}
