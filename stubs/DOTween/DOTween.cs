// Stand-in for DOTween (Demigiant), tweens advanced by the frame loop.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		private static readonly List<Tween> tweens = new List<Tween>();
		private static TweenRunner runner;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new ValueTweener<float>(setter, getter(), endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add(new ValueTweener<Vector3>(setter, getter(), endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return Add(new ValueTweener<float>(setter, startValue, endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		/// <summary>
		/// Kills every live tween whose target is the given object, without completing it.
		/// </summary>
		public static int Kill(object target)
		{
			int killed = 0;
			foreach (var tween in tweens)
			{
				if (tween != null && tween.active && Equals(tween.target, target))
				{
					tween.active = false;
					killed++;
				}
			}
			return killed;
		}

		internal static Tweener Add(Tweener tween)
		{
			if (runner == null)
			{
				var host = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(host);
				runner = host.AddComponent<TweenRunner>();
			}
			tweens.Add(tween);
			return tween;
		}

		/// <summary>
		/// Advances every live tween; tweens created during the step start on the next one.
		/// </summary>
		internal static void Step(float deltaTime)
		{
			for (int i = 0, count = tweens.Count; i < count; i++)
			{
				if (!tweens[i].Advance(deltaTime))
					tweens[i] = null;
			}
			tweens.RemoveAll(x => x == null);
		}

		internal sealed class TweenRunner : MonoBehaviour
		{
			private void Update()
			{
				Step(Time.deltaTime);
			}
		}
	}
}
