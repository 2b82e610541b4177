/*
 * Moves a time cursor across the key range of an AnimationCurve and exposes the curve's value at
 * that time as Factor, which ValueTween uses as its blend weight. Advance marks the tween complete
 * once time passes either end, unless the curve wraps there with Loop or PingPong, and it clears
 * the cached Factor. The static helpers provide linear, angle and inverse blends. WaitComplete
 * lets a coroutine yield until an ITween is complete.
 */
using System.Collections;
using UnityEngine;

namespace Brineria.Motion
{
	public static class TweenExtensions
	{
		public struct WaitCompleteRoutine : IEnumerator, IEnumerable
		{
			bool done;
			ITween tween;


			public WaitCompleteRoutine ( ITween tween )
			{
				done = false;
				this.tween = tween;
			}



			#region IEnumerator implementation

			public bool MoveNext ()
			{
				// Once done is set, it stays set even if the tween restarts, until Reset clears
				// it; a null tween counts as finished.
				done |= tween == null || tween.IsComplete;
				return !done;
			}

			public void Reset ()
			{
				done = false;
			}

			public object Current {
				get {
					return null;
				}
			}

			#endregion

			#region IEnumerable implementation

			public IEnumerator GetEnumerator ()
			{
				return this as IEnumerator;
			}

			#endregion

		}

		public static WaitCompleteRoutine WaitComplete ( this ITween tween )
		{
			return new WaitCompleteRoutine ( tween );
		}
	}
	
	[System.Serializable]
	public class Tween : ITween
	{
		[SerializeField]
		protected bool active;
		[SerializeField]
		protected bool isComplete;
		[SerializeField]
		protected bool autoDisable;
		[SerializeField]
		protected AnimationCurve animation;
		[SerializeField]
		protected float time;
		protected float progress;
		/// <summary>
		/// Caches animation.Evaluate(time); null marks it stale, and the Factor getter refills it
		/// on the next read.
		/// </summary>
		protected float? factor;
		
		
		
		public Tween ()
		{
			this.active = true;
			this.autoDisable = true;
			this.animation = AnimationCurve.EaseInOut ( 0, 0, 1, 1 );
		}
		
		
		public bool Active { get { return active; } set { active = value; } }
		public bool AutoDisable { get { return autoDisable; } set { autoDisable = value; } }
		public bool IsComplete { get { return isComplete; } }
		public AnimationCurve Animation { get { return animation; } set { animation = value; } }
		
		
		public float Time { get { return time; } }
		public float Progress { get { return progress; } }
		public float Factor { get { return factor ?? ( factor = animation.Evaluate ( time ) ).Value; } }



		public virtual bool Advance ( float deltaTime )
		{
			if ( !active )
				return false;
			float end = GetEndTime(), start = GetStartTime(), t = time + deltaTime;
			bool inRange = true;
			
			// Outside the key range the tween keeps running only if the curve wraps without end on
			// that side.
			if ( t < start ) inRange = IsInfinite ( animation.preWrapMode );
			else if ( t > end ) inRange = IsInfinite ( animation.postWrapMode );
			
			isComplete = !inRange;
			if ( autoDisable )
				active = inRange;
			// A completed tween has its time clamped to the keys, while a running one keeps its
			// raw time so wrapped curves keep advancing.
			time = isComplete ? Mathf.Clamp ( t, start, end ) : t;
			// Progress divides the absolute time by the key span, so with keys at 1 and 3 and time
			// 2 it gives 1, not 0.5.
			progress = time / ( end - start );
			factor = null;
			
			return true;
		}



		public virtual void Restart ()
		{
			time = GetStartTime ();
			progress = 0;
			active = true;
			isComplete = false;
			factor = null;
		}

		
		public float GetStartTime ()
		{
			return animation.length > 0 ? animation[0].time : 0;
		}
		
		
		public float GetEndTime ()
		{
			return animation.length > 0 ? animation[animation.length-1].time : 0;
		}
		
		
		public float GetDuration ()
		{
			return animation.length > 1 ? animation[animation.length-1].time - animation[0].time : 0;
		}
		
		
		protected static bool IsInfinite ( WrapMode wrapMode )
		{
			switch ( wrapMode )
			{
			case WrapMode.Loop:
			case WrapMode.PingPong: return true;
			default: return false;
			}
		}

		
		public static float Lerp ( float x, float y, float t )
		{
			return x + ( y - x ) * t;
		}
		
		
		public static Vector2 Lerp ( Vector2 x, Vector2 y, float t )
		{
			for ( int i = 0; i < 2; ++i )
				x [ i ] = Lerp ( x [ i ], y [ i ], t );
			return x;
		}
		
		
		public static Vector3 Lerp ( Vector3 x, Vector3 y, float t )
		{
			for ( int i = 0; i < 3; ++i )
				x [ i ] = Lerp ( x [ i ], y [ i ], t );
			return x;
		}



		public static float LerpAngle(float x, float y, float t)
		{
			// With t outside 0..1, the start is first moved linearly by the whole turns, and only
			// the fractional part is then wrapped. Example: t 1.5 from 0 to 90 moves the start to
			// 90 and then adds 45.
			if ( t < 0 || t > 1 )
			{
				int n = Mathf.FloorToInt ( t );
				float s = Lerp ( x, y, n );
				y += s - x;
				x = s;
				t -= n;
			}
			// Wraps the gap into -180..180 so the blend takes the shorter arc: from 350 to 10, d
			// is 20, not -340.
			float d = Mathf.Repeat ( y - x, 360 );
			if ( d > 180.0f )
				d -= 360.0f;
			return x + d * t;
		}


		public static Vector3 LerpEuler ( Vector3 x, Vector3 y, float t )
		{
			for ( int i = 0; i < 3; ++i )
				x [ i ] = LerpAngle ( x [ i ], y [ i ], t );
			return x;
		}

		
		public static float InLerp (float x, float y, float value)
		{
			// Inverse of Lerp, giving how far value lies from x toward y: 2.5 between 0 and 10
			// gives 0.25, and equal ends give 1.
			if ( x < y )
				return ( value - x ) / ( y - x );
			if ( x > y )
				return 1.0f - ( value - y ) / ( x - y );
			return 1.0f;
		}
	}
}
