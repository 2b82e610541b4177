// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		sealed class DestroyEntry
		{
			public Object target;
			public float due;
		}

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int s_Suspended;
		static bool s_QuitSent;

		public static float FrameStep { get; set; } = 1f / 30f;

		public static bool QuitRequested { get; internal set; }

		public static event Action FrameStarted;

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++) RunFrame();
		}

		/// <summary>
		/// Unlike Unity, this loop never sends FixedUpdate; a frame runs only Start, Update,
		/// coroutines, LateUpdate, end-of-frame coroutines and due destroys.
		/// </summary>
		public static void RunFrame()
		{
			Time.Advance(FrameStep);
			if (FrameStarted != null) FrameStarted();
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (!b.m_Started && b.isActiveAndEnabled)
				{
					b.m_Started = true;
					SendLifecycle(b, "Start");
				}
			}
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Started && b.isActiveAndEnabled) SendLifecycle(b, "Update");
			}
			ResumeCoroutines(false);
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Started && b.isActiveAndEnabled) SendLifecycle(b, "LateUpdate");
			}
			ResumeCoroutines(true);
			RunDestroys();
			Input.EndFrame();
			if (QuitRequested && !s_QuitSent)
			{
				s_QuitSent = true;
				SendToAll("OnApplicationQuit", null);
				PlayerPrefs.SaveIfLoaded();
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (go.transform.m_Parent == null) go.DestroyNow();
			}
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			s_Suspended = 0;
			QuitRequested = false;
			s_QuitSent = false;
			Input.ResetInput();
			FrameStarted = null;
			Time.ResetClock();
		}

		public static void RunInitializeOnLoadMethods(RuntimeInitializeLoadType loadType)
		{
			foreach (Type type in typeof(EngineLoop).Assembly.GetTypes())
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
					if (attribute == null || attribute.loadType != loadType || method.GetParameters().Length != 0) continue;
					try
					{
						method.Invoke(null, null);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e);
					}
				}
			}
		}

		internal static bool Suspended { get { return s_Suspended > 0; } }
		internal static void Suspend() { s_Suspended++; }
		internal static void Resume() { s_Suspended--; }

		internal static void AddGameObject(GameObject go) { s_GameObjects.Add(go); }
		internal static void RemoveGameObject(GameObject go) { s_GameObjects.Remove(go); }
		internal static GameObject[] AllGameObjects() { return s_GameObjects.ToArray(); }

		internal static void Unregister(Component component)
		{
			if (component is MonoBehaviour b)
			{
				s_Behaviours.Remove(b);
				s_Coroutines.RemoveAll(c =>
				{
					if (c.m_Owner != b) return false;
					c.m_Done = true;
					return true;
				});
			}
		}

		internal static void Awaken(Component component, bool enable)
		{
			if (component.m_Awoken) return;
			component.m_Awoken = true;
			if (component is MonoBehaviour b) s_Behaviours.Add(b);
			component.OnAwakeInternal();
			SendLifecycle(component, "Awake");
			if (enable && !component.m_Destroyed && component.m_GameObject.activeInHierarchy) component.OnActiveChanged(true);
		}

		internal static void ChangeActive(GameObject go, bool active)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || c is Transform) continue;
				if (active)
				{
					if (!c.m_Awoken) Awaken(c, true);
					else c.OnActiveChanged(true);
				}
				else if (c.m_Awoken)
				{
					c.OnActiveChanged(false);
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				if (child.gameObject.m_Active && !child.gameObject.m_Destroyed) ChangeActive(child.gameObject, active);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			var key = (type, name, parameterCount);
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		internal static bool Call(Object target, MethodInfo method, object[] args)
		{
			try
			{
				object result = method.Invoke(target, args);
				// Only a Start method that returns an IEnumerator is run as a coroutine here;
				// Unity also runs other messages, such as collision and trigger callbacks, as
				// coroutines when they return IEnumerator.
				if (result is IEnumerator routine && method.Name == "Start" && target is MonoBehaviour b && b.gameObject.activeInHierarchy)
				{
					StartCoroutine(b, routine, method.Name);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			return true;
		}

		internal static void SendLifecycle(Object target, string message)
		{
			if (!(target is MonoBehaviour) && !(target is ScriptableObject)) return;
			MethodInfo method = FindMethod(target.GetType(), message, 0);
			if (method != null) Call(target, method, null);
		}

		internal static void SendToTree(GameObject go, string message)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed) SendLifecycle(b, message);
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				if (child.gameObject.activeInHierarchy) SendToTree(child.gameObject, message);
			}
		}

		internal static void SendToAll(string methodName, object value)
		{
			foreach (GameObject go in AllGameObjects())
			{
				if (go.activeInHierarchy) SendMessage(go, methodName, value);
			}
		}

		internal static bool SendMessage(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo method = FindMethod(c.GetType(), methodName, 1);
				if (method != null && (value == null || method.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
				{
					received = Call(c, method, new[] { value });
					continue;
				}
				method = FindMethod(c.GetType(), methodName, 0);
				if (method != null) received = Call(c, method, null);
			}
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var coroutine = new Coroutine();
			coroutine.m_Owner = owner;
			coroutine.m_Routine = routine;
			coroutine.m_MethodName = methodName;
			coroutine.m_Stack.Push(routine);
			s_Coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Owner == owner && match(c))
				{
					c.m_Done = true;
					s_Coroutines.Remove(c);
				}
			}
		}

		static void Step(Coroutine coroutine)
		{
			while (!coroutine.m_Done)
			{
				IEnumerator top = coroutine.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, coroutine.m_Owner);
					Finish(coroutine);
					return;
				}
				if (coroutine.m_Done) return;
				if (!moved)
				{
					coroutine.m_Stack.Pop();
					if (coroutine.m_Stack.Count == 0)
					{
						Finish(coroutine);
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					coroutine.m_Stack.Push(nested);
					continue;
				}
				coroutine.m_Wait = current;
				coroutine.m_YieldFrame = Time.frameCount;
				if (current is WaitForSeconds wait) coroutine.m_ResumeTime = Time.time + wait.m_Seconds;
				return;
			}
		}

		static void Finish(Coroutine coroutine)
		{
			coroutine.m_Done = true;
			s_Coroutines.Remove(coroutine);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				object wait = c.m_Wait;
				bool ready;
				if (wait is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (wait is WaitForSeconds) ready = Time.time >= c.m_ResumeTime;
				else if (wait is Coroutine other) ready = other.m_Done;
				else if (wait is AsyncOperation operation) ready = operation.isDone;
				else ready = c.m_YieldFrame < Time.frameCount;
				if (ready) Step(c);
			}
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			s_Destroys.Add(new DestroyEntry { target = target, due = Time.time + delay });
		}

		static void RunDestroys()
		{
			foreach (DestroyEntry entry in s_Destroys.ToArray())
			{
				if (entry.due > Time.time) continue;
				s_Destroys.Remove(entry);
				if (entry.target != null) entry.target.DestroyNow();
			}
		}
	}
}
