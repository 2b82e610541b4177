// Stand-in for DOTween (Demigiant), tweens advanced by the frame loop.
using System;

namespace DG.Tweening
{
	public abstract class Tweener : Tween
	{
		internal abstract void SwapEnds();
	}

	internal sealed class ValueTweener<T> : Tweener
	{
		private readonly DOSetter<T> setter;
		private readonly Func<T, T, float, T> lerp;
		private T from;
		private T to;

		public ValueTweener(DOSetter<T> setter, T from, T to, float duration, Func<T, T, float, T> lerp)
		{
			this.setter = setter;
			this.from = from;
			this.to = to;
			this.duration = duration;
			this.lerp = lerp;
		}

		internal override void Apply(float position)
		{
			setter(lerp(from, to, position));
		}

		internal override void SwapEnds()
		{
			T swap = from;
			from = to;
			to = swap;
			Apply(0f);
		}
	}
}
