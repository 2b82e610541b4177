// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		public int GetPersistentEventCount() { return 0; }

		public abstract void RemoveAllListeners();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized]
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Listeners.Add(call); }
		public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
		public override void RemoveAllListeners() { m_Listeners.Clear(); }

		public void Invoke()
		{
			foreach (UnityAction listener in m_Listeners.ToArray()) listener();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized]
		readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
		public override void RemoveAllListeners() { m_Listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> listener in m_Listeners.ToArray()) listener(arg0);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		[NonSerialized]
		readonly List<UnityAction<T0, T1>> m_Listeners = new List<UnityAction<T0, T1>>();

		public void AddListener(UnityAction<T0, T1> call) { m_Listeners.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { m_Listeners.Remove(call); }
		public override void RemoveAllListeners() { m_Listeners.Clear(); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (UnityAction<T0, T1> listener in m_Listeners.ToArray()) listener(arg0, arg1);
		}
	}
}
