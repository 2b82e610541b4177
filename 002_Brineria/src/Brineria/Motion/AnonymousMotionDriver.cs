/*
 * Drives a value of any type through an IMotionValue via delegates, reading the current value from
 * now and writing each advanced result through apply.
 */
using System;
using System.Reflection.Emit;

using BRARIMEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Brineria.Game;
using Brineria.Game.UI.uGUI;

using Motor = Brineria.Motion.IMotionValue<UnityEngine.Matrix4x4>;
using Target = UnityEngine.Transform;

namespace Brineria.Motion
{
	using Evaluator = System.Func<float, float>;

	public class AnonymousMotionDriver<T> : AnonymousMotionDriver
	{
		protected T previous;

		public Func<T> now;
		public Action<T> apply;
		public IMotionValue<T> motion;
    
		public AnonymousMotionDriver(IMotionValue<T> motion, Func<T> now, Action<T> apply)
		{
			this.now = now;
			this.apply = apply;
			this.motion = motion;
		}

		public override void Simulate(float normalized)
		{
			// When now is null, the last computed result becomes the next starting value, so the
			// motion chains from its own output.
			apply(previous = motion.AdvanceTo(now != null ? now() : previous, normalized));
		}
	}
}
