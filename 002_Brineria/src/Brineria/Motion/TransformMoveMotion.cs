/*
 * Moves a transform, its own by default, between two live Vector3 endpoints. Absolute mode writes
 * the interpolated position. Additive mode adds only the change since the timeline's current
 * point, so other movement applied to the same transform is kept. RectTransforms in Self space are
 * moved through anchoredPosition.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Debug = UnityEngine.Debug;
using System.Reflection.Emit;

using BRARIMEX;
using BRARIMEX.Utility;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Component = UnityEngine.Component;
using Type = System.Type;

using Promises;
using Brineria.Game;

using Motor = Brineria.Motion.IMotionValue<UnityEngine.Matrix4x4>;
using Target = UnityEngine.Transform;

namespace Brineria.Motion
{
	using Evaluator = System.Func<float, float>;

	public class TransformMoveMotion : MotionComponent
	{
		#region properties and fields

		public Transform target;
		public bool additive;
		public Space coordinates = Space.Self;

		public TransformMoveMotionLive from = new TransformMoveMotionLive();
		public TransformMoveMotionLive to = new TransformMoveMotionLive();

		#endregion

		protected override void Simulate(float normalized)
		{
			if (target == null) target = transform;

            if (additive)
            {
                // origin is the point at the timeline's current position and front is the point
                // Simulate was asked for. AdvanceBy calls Simulate before advancing, so their
                // difference is this frame's step; for example, a linear lerp from 0 to 10 on x
                // with eased values 0.2 and 0.5 adds 3.
                var origin = BRARIMEXMath.Lerp(from.Value, to.Value, Evaluate());
                var front = BRARIMEXMath.Lerp(from.Value, to.Value, normalized);
                SetPosition(front - origin);
            }
            else
            {
                var value = BRARIMEXMath.Lerp(from.Value, to.Value, normalized);
                SetPosition(value);
            }
		}

		protected void SetPosition(Vector3 value)
		{
            var ui = target as RectTransform;
			switch (coordinates)
			{
				case Space.World:
				{
                    if (additive) target.position += value;
                    else target.position = value;
					break;
				}
                case Space.Self:
				{
                    if (additive)
                    {
                        // For a RectTransform only x and y reach anchoredPosition, here and in the
                        // absolute branch below; z is dropped.
                        if (ui != null) ui.anchoredPosition += new Vector2(value.x, value.y);
                        else target.localPosition += value;
                    }
                    else
                    {
                        if (ui != null) ui.anchoredPosition = value;
                        else target.localPosition = value;
                    }
					break;
				}
			}
		}
	}
}
