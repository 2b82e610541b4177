// Stand-in for DOTween (Demigiant), tweens advanced by the frame loop.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenExtensions
	{
		public static T SetEase<T>(this T tween, Ease ease) where T : Tween
		{
			tween.ease = ease;
			return tween;
		}

		/// <summary>
		/// A loop count of -1 repeats forever.
		/// </summary>
		public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
		{
			tween.loops = loops;
			tween.loopType = loopType;
			return tween;
		}

		public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
		{
			tween.onComplete = action;
			return tween;
		}

		/// <summary>
		/// The target jumps to the given value at once and tweens back to the value it had.
		/// </summary>
		public static T From<T>(this T tween) where T : Tweener
		{
			tween.SwapEnds();
			return tween;
		}

		public static T SetTarget<T>(this T tween, object target) where T : Tween
		{
			tween.target = target;
			return tween;
		}

		public static T Play<T>(this T tween) where T : Tween
		{
			tween.playing = true;
			return tween;
		}

		public static bool IsActive(this Tween tween)
		{
			return tween != null && tween.active;
		}

		/// <summary>
		/// Yielded from a coroutine, waits until the tween completes or is killed.
		/// </summary>
		public static IEnumerator WaitForCompletion(this Tween tween)
		{
			while (tween.active)
				yield return null;
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return DOTween.Add(new ValueTweener<float>(
				y => { var s = target.localScale; s.y = y; target.localScale = s; },
				target.localScale.y, endValue, duration, (a, b, t) => a + (b - a) * t));
		}
	}
}
