// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized]
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();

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

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> listener in m_Listeners.ToArray()) listener(arg0);
		}
	}
}
