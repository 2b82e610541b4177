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
		// Not serialized, so an instantiated copy starts without listeners.
		[NonSerialized]
		List<UnityAction> m_Listeners;

		List<UnityAction> Listeners => m_Listeners ?? (m_Listeners = new List<UnityAction>());

		public void Invoke()
		{
			foreach (UnityAction listener in Listeners.ToArray()) listener();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized]
		List<UnityAction<T0>> m_Listeners;

		List<UnityAction<T0>> Listeners => m_Listeners ?? (m_Listeners = new List<UnityAction<T0>>());

		public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> listener in Listeners.ToArray()) listener(arg0);
		}
	}
}
