/*
 * Tracks a normalized playback position from 0 to 1. Advance moves it by deltaTime divided by
 * duration, in the direction held by isForward, then wraps it or stops it according to a Unity
 * WrapMode. Play restarts from the matching end, Continue resumes from the current position, and
 * Stop or clearing IsPlaying halts further advancing.
 */
using System;
using UnityEngine;

namespace Brineria.Motion
{
	[Serializable, Obsolete ( "Use Timeline instead" )]
	public class TimeTween
	{
		[SerializeField]
		protected float duration = 1;
		[SerializeField]
		protected bool playForward = true;
		[SerializeField]
		protected WrapMode playMode;
		[SerializeField]
		protected bool isForward;
		[Range(0, 1)]
		protected float normalized;
		protected bool isPlaying;
		
		
		
		public float Duration { get { return duration; } set { duration = value; } }
		public bool PlayForward { get { return playForward; } set { playForward = value; } }
		public WrapMode PlayMode { get { return playMode; } set { playMode = value; } }
		public float Normalized { get { return normalized; } set { normalized = value; } }
		public bool IsForward { get { return isForward; } set { isForward = value; } }
		
		
		public bool IsPlaying
		{
			get { return isPlaying; }
			set
			{
				if ( isPlaying == value )
					return;
				isPlaying = value;
				if ( !value )
					Stop();
			}
		}



		public void Play ( bool forward )
		{
			isPlaying = true;
			isForward = forward;
			normalized = forward ? 0 : 1;
		}
		
		
		public void Play ()
		{
			Play ( playForward );
		}



		public void Stop ()
		{
			isPlaying = false;
		}

		
		public void Continue ( bool forward )
		{
			isPlaying = true;
			isForward = forward;
		}
		
		
		public bool Advance ( float deltaTime )
		{
			if ( !isPlaying )
				return false;

			float delta = deltaTime / duration;
			if ( !isForward )
				delta = -delta;
			
			float x = normalized + delta;
			switch ( playMode )
			{
			case WrapMode.Once:
			case WrapMode.Default:
                normalized = Mathf.Clamp01(x);
				// Once and Default clamp the position but keep playing only while the raw value
				// stays inside 0..1, so the step that overshoots still returns true and ends
				// playback.
				isPlaying = x >= 0 && x <= 1;
				break;
			case WrapMode.Loop:
				// Loop jumps back to the starting end and drops the overshoot.
				if ( x > 1 || x < 0 )
					Play ( isForward );
				else
					normalized = x;
				break;
			case WrapMode.PingPong:
				if ( x > 1 )
				{
					isForward = false;
					// Reflects the overshoot: at 0.9 plus 0.3, x is 1.2 and the position becomes
					// 0.8, now moving backward.
					normalized = 1.0f - x % 1.0f;
				}
				else if ( x < 0 )
				{
					isForward = true;
					normalized = -x % 1.0f;
				}
				else
				{
					normalized = x;
				}

				break;
			case WrapMode.ClampForever:
				normalized = Mathf.Clamp01 ( x );
				break;
			default:
				return false;
			}
			
			return true;
		}
	}
}
