// Stand-in for the Unity engine (UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }

		public int nameHash
		{
			get { return Animator.StringToHash(name); }
		}

		public AnimatorControllerParameterType type { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal int m_Name;
		internal float m_NormalizedTime;

		public int shortNameHash
		{
			get { return m_Name; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
	}

	public class Avatar : Object
	{
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public class Animator : Behaviour
	{
		private readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
		private readonly Dictionary<int, float> m_Values = new Dictionary<int, float>();
		private readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public AnimatorCullingMode cullingMode { get; set; }

		public AnimatorUpdateMode updateMode { get; set; }

		public float speed { get; set; } = 1f;

		public bool logWarnings { get; set; } = true;

		public bool isInitialized
		{
			get { return runtimeAnimatorController != null && isActiveAndEnabled; }
		}

		public Vector3 rootPosition
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public int parameterCount
		{
			get { return m_Parameters.Count; }
		}

		public AnimatorControllerParameter GetParameter(int index)
		{
			return m_Parameters[index];
		}

		public static int StringToHash(string name)
		{
			var crc = 0xFFFFFFFFu;
			foreach (var ch in name ?? string.Empty)
			{
				crc ^= (byte)ch;
				for (var k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		/// <summary>
		/// Unlike Unity, which only logs a warning when the controller has no such parameter, this
		/// stub adds any new name as a parameter before storing its value under the name's hash.
		/// </summary>
		private void Set(string name, float value, AnimatorControllerParameterType type)
		{
			var hash = StringToHash(name);
			if (m_Parameters.Find(p => p.nameHash == hash) == null)
				m_Parameters.Add(new AnimatorControllerParameter { name = name, type = type });
			m_Values[hash] = value;
		}

		private float Get(int id)
		{
			float value;
			return m_Values.TryGetValue(id, out value) ? value : 0f;
		}

		public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f, AnimatorControllerParameterType.Bool); }

		public void SetBool(int id, bool value) { m_Values[id] = value ? 1f : 0f; }

		public bool GetBool(int id) { return Get(id) != 0f; }

		public void SetInteger(string name, int value) { Set(name, value, AnimatorControllerParameterType.Int); }

		public void SetInteger(int id, int value) { m_Values[id] = value; }

		public void SetFloat(string name, float value) { Set(name, value, AnimatorControllerParameterType.Float); }

		public void SetFloat(int id, float value) { m_Values[id] = value; }

		/// <summary>
		/// The trigger stays at 1 until it is overwritten or Rebind runs, whereas Unity resets a
		/// trigger once a transition uses it.
		/// </summary>
		public void SetTrigger(string name) { Set(name, 1f, AnimatorControllerParameterType.Trigger); }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		/// <summary>
		/// The state switches at once, with no check that it exists, so GetCurrentAnimatorStateInfo
		/// reports it right away; Unity applies Play on the next animator update.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			m_States[layer < 0 ? 0 : layer] = new AnimatorStateInfo
			{
				m_Name = stateNameHash,
				m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime
			};
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTimeOffset);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info;
			return m_States.TryGetValue(layerIndex, out info) ? info : new AnimatorStateInfo();
		}

		public void Rebind()
		{
			m_Values.Clear();
			m_States.Clear();
		}

		public void Stop()
		{
			m_States.Clear();
		}
	}
}
