// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public sealed class AnimationClip : Object
	{
		private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public float length { get; set; }

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			m_Events.Add(evt);
		}
	}

	public sealed class AnimationState
	{
		internal bool m_Playing;

		public string name { get; set; }

		public AnimationClip clip { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float time { get; set; }

		public float speed { get; set; } = 1f;

		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationEvent
	{
		public string stringParameter { get; set; } = string.Empty;

		public float floatParameter { get; set; }

		public int intParameter { get; set; }

		public Object objectReferenceParameter { get; set; }

		public string functionName { get; set; } = string.Empty;

		public float time { get; set; }

		public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.RequireReceiver;
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		/// <summary>
		/// Nothing here adds states, so the list stays empty: lookups give null, Play returns false
		/// and isPlaying is false. In Unity each clip has a state that advances over time.
		/// </summary>
		private readonly List<AnimationState> m_States = new List<AnimationState>();

		public bool playAutomatically { get; set; } = true;

		public bool isPlaying
		{
			get { return m_States.Exists(s => s.m_Playing); }
		}

		public AnimationState this[string name]
		{
			get { return m_States.Find(s => s.name == name); }
		}

		public int GetClipCount()
		{
			return m_States.Count;
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.ToArray().GetEnumerator();
		}

		public bool IsPlaying(string name)
		{
			var state = this[name];
			return state != null && state.m_Playing;
		}

		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null)
				return false;
			// This stops every state, where Unity's default play mode stops only the same layer;
			// CrossFade below also switches at once, with no fade.
			Stop();
			state.time = 0f;
			state.m_Playing = true;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
		{
			var state = this[animation];
			// Unity queues a new state to follow the others; here the clip starts now only for
			// PlayNow or when nothing is playing, and otherwise nothing is queued.
			if (state != null && (queue == QueueMode.PlayNow || !isPlaying))
				Play(animation);
			return state;
		}

		public void Stop()
		{
			foreach (var state in m_States)
				state.m_Playing = false;
		}

		public void Stop(string name)
		{
			var state = this[name];
			if (state != null)
				state.m_Playing = false;
		}

		public void Rewind()
		{
			foreach (var state in m_States)
				state.time = 0f;
		}
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }

		public float value { get; set; }

		public float inTangent { get; set; }

		public float outTangent { get; set; }
	}

	[Serializable]
	public class AnimationCurve
	{
		private Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
				Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public Keyframe this[int index]
		{
			get { return m_Keys[index]; }
		}

		public int length
		{
			get { return m_Keys.Length; }
		}

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;

		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0)
				return 0f;
			if (m_Keys.Length == 1)
				return m_Keys[0].value;

			var start = m_Keys[0].time;
			var end = m_Keys[m_Keys.Length - 1].time;
			var range = end - start;
			if (time < start)
				time = Wrap(time, start, range, preWrapMode);
			else if (time > end)
				time = Wrap(time, start, range, postWrapMode);

			if (time <= start)
				return m_Keys[0].value;
			if (time >= end)
				return m_Keys[m_Keys.Length - 1].value;

			var i = 1;
			while (m_Keys[i].time < time)
				i++;
			var k0 = m_Keys[i - 1];
			var k1 = m_Keys[i];
			var dt = k1.time - k0.time;
			if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;

			var s = (time - k0.time) / dt;
			var s2 = s * s;
			var s3 = s2 * s;
			var h00 = 2f * s3 - 3f * s2 + 1f;
			var h10 = s3 - 2f * s2 + s;
			var h01 = -2f * s3 + 3f * s2;
			var h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		private static float Wrap(float time, float start, float range, WrapMode mode)
		{
			if (range <= 0f)
				return start;
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, range);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, range);
				default:
					return time;
			}
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			var tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
