/*
 * Wraps a Tween and maps its Factor onto a from-to range of type T, leaving the blend and the
 * difference to subclasses. Each successful Advance computes the new value, stores its change
 * since the previous value in Delta, and then replaces Now.
 */
using System;
using UnityEngine;


namespace Brineria.Motion
{
	[Serializable, Obsolete ( "Use MotionComponent or Timeline + MotionValue<T>" )]
	public abstract class ValueTween<T> : ITween
	{
		[SerializeField]
		protected Tween tween;
		[SerializeField]
		protected T from;
		[SerializeField]
		protected T to;
		[SerializeField]
		protected T now;
		[SerializeField]
		protected T delta;


		
		
		
		protected ValueTween ()
		{
			this.tween = new Tween ();
		}
		
		
		
		public Tween Tween { get { return tween; } }
		public bool Active { get { return tween.Active; } set { tween.Active = value; } }
		public bool AutoDisable { get { return tween.AutoDisable; } set { tween.AutoDisable = value; } }
		public bool IsComplete { get { return tween.IsComplete; } }
		public float Time { get { return tween.Time; } }
		public float Progress { get { return tween.Progress; } }
		public float Factor { get { return tween.Factor; } }
		public AnimationCurve Animation { get { return tween.Animation; } set { tween.Animation = value; } }
		
		
		public T From { get { return from; } set { from = value; } }
		public T To { get { return to; } set { to = value; } }
		public T Now { get { return now; } }
		public T Delta { get { return delta; } }


		
		public abstract T Lerp ( T x, T y, float t );
		protected abstract T Subtract ( T x, T y );



		public virtual bool Advance ( float deltaTime )
		{
			// When the inner tween does not advance, Now and Delta keep their previous values.
			if ( !tween.Advance ( deltaTime ) )
				return false;
			T next = Lerp ( from, to, tween.Factor );
			delta = Subtract ( next, now );
			now = next;
			return true;
		}



		public virtual void Restart ()
		{
			tween.Restart ();
			// Restart sets Now but leaves Delta alone, so the first Advance afterwards measures
			// change from the restarted start value.
			now = Lerp ( from, to, tween.Factor );
		}



		public virtual void Restart ( T from, T to )
		{
			// New ends are stored before Restart so the starting Now is computed from them.
			this.from = from;
			this.to = to;
			Restart ();
		}
	}
}
