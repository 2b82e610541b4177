// Stand-in for DOTween (Demigiant), tweens advanced by the frame loop.
namespace DG.Tweening
{
	/// <summary>
	/// A tween plays as soon as it is created and is killed when its last loop completes.
	/// </summary>
	public abstract class Tween
	{
		internal float duration;
		internal float elapsed;
		internal int loops = 1;
		internal int completedLoops;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal bool playing = true;
		internal bool active = true;
		internal TweenCallback onComplete;
		internal object target;

		internal abstract void Apply(float position);

		/// <summary>
		/// Moves the tween on by deltaTime; returns false once it is complete and killed.
		/// </summary>
		internal bool Advance(float deltaTime)
		{
			if (!active)
				return false;
			if (!playing)
				return true;

			elapsed += deltaTime;
			while (duration <= 0f || elapsed >= duration)
			{
				completedLoops++;
				bool last = loops >= 0 && completedLoops >= loops;
				if (last)
				{
					Apply(Position(1f, completedLoops - 1));
					active = false;
					if (onComplete != null)
						onComplete();
					return false;
				}
				if (duration <= 0f)
					break;
				elapsed -= duration;
			}
			Apply(Position(elapsed / duration, completedLoops));
			return true;
		}

		private float Position(float t, int loop)
		{
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				t = 1f - t;
			switch (ease)
			{
				case Ease.Linear:
					return t;
				default:
					return t * (2f - t);
			}
		}
	}
}
