// Stand-in for the Unity engine (UnityEngine).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var instance = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineLoop.SendLifecycle(instance, "Awake");
			EngineLoop.SendLifecycle(instance, "OnEnable");
			return instance;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			EngineLoop.SendLifecycle(this, "OnDisable");
			EngineLoop.SendLifecycle(this, "OnDestroy");
			base.DestroyNow();
		}
	}
}
