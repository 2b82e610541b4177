using BRARIMEX.Collections;
using Brineria.Motion;
using Promises;
using UnityEngine;

#pragma warning disable 618

namespace BRARIMEX.Anim
{
	/// <summary>
	/// Tinted box effect placed on a live position, rotation and bounds; it shows DefaultColor or
	/// plays a colour animation, whose end resolves AsyncAnimation.
	/// </summary>
	public class ColorBoxGfx : MonoBehaviour, IHavePool
	{
		public readonly LiveValueProxy<Vector3> position = new LiveValueProxy<Vector3>();
		public readonly LiveValueProxy<Bounds> bounds = new LiveValueProxy<Bounds>();
		public readonly LiveValueProxy<Quaternion> rotation = new LiveValueProxy<Quaternion>();

		protected readonly TimelineWithEase colorAnimation = new TimelineWithEase();
		protected Color from;
		protected Color to;
		protected Deferred<ColorBoxGfx> asyncAnimation;

		public Pool Pool { get; set; }

		/// <summary>
		/// Steady colour shown when no animation plays; null when the box is not held on.
		/// </summary>
		public Color? DefaultColor { get; set; }

		public Color Color { get; protected set; }

		public TimelineWithEase ColorAnimation
		{
			get { return colorAnimation; }
		}

		/// <summary>
		/// Pending while a colour animation plays, else null.
		/// </summary>
		public IPromise<ColorBoxGfx> AsyncAnimation
		{
			get { return asyncAnimation; }
		}

		public IPromise<ColorBoxGfx> LazyAsyncAnimation
		{
			get { return asyncAnimation ?? (asyncAnimation = new Deferred<ColorBoxGfx>()); }
		}

		public void PlayColorAnimation(Color from, Color to)
		{
			this.from = from;
			this.to = to;
			colorAnimation.Timeline.Play(true);
			Color = from;
		}

		protected virtual void LateUpdate()
		{
			if (colorAnimation.IsPlaying)
			{
				colorAnimation.Advance(Time.deltaTime);
				Color = Color.Lerp(from, to, colorAnimation.Evaluate());
				if (!colorAnimation.IsPlaying)
				{
					var done = asyncAnimation;
					asyncAnimation = null;
					if (done != null)
					{
						done.Resolve(this);
					}
				}
			}
			else if (DefaultColor != null)
			{
				Color = DefaultColor.Value;
			}

			var box = bounds.Value;
			transform.position = bounds.HasValue ? box.center : position.Value;
			transform.rotation = rotation.HasValue ? rotation.Value : Quaternion.identity;
			transform.localScale = box.size;
		}
	}
}
