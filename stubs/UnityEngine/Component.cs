// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;

		public GameObject gameObject { get { return m_GameObject; } }

		internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }

		internal override void SetName(string value)
		{
			if (m_GameObject != null) m_GameObject.name = value;
			else base.SetName(value);
		}
		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public void GetComponents(Type type, List<Component> results) { m_GameObject.GetComponents(type, results); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
		public void GetComponentsInChildren<T>(Type t, bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(t, includeInactive, results); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type t, bool includeInactive) { return m_GameObject.GetComponentInParent(t, includeInactive); }
		public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }
		public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
		public void GetComponentsInParent<T>(Type t, bool includeInactive, List<T> results) { m_GameObject.GetComponentsInParent(t, includeInactive, results); }
		public void GetComponentsInParent(Type t, bool includeInactive, System.Collections.IList results) { foreach (Component c in m_GameObject.GetComponentsInParent(t, includeInactive)) results.Add(c); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

		internal virtual void OnAwakeInternal()
		{
		}

		internal virtual void OnActiveChanged(bool active)
		{
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			// Destroying a Transform here destroys its whole GameObject, unlike Unity, which
			// refuses to destroy a Transform component and logs an error telling the caller to
			// destroy the GameObject instead.
			if (m_GameObject != null && !m_GameObject.m_Destroyed && this is Transform)
			{
				m_GameObject.DestroyNow();
				return;
			}
			if (m_GameObject != null && m_GameObject.activeInHierarchy) OnActiveChanged(false);
			if (m_Awoken) EngineLoop.SendLifecycle(this, "OnDestroy");
			EngineLoop.Unregister(this);
			if (m_GameObject != null) m_GameObject.m_Components.Remove(this);
			base.DestroyNow();
		}
	}
}
