/*
 * Scales a transform, its own by default, between two live Vector3 values that both start at unit
 * scale, in local or world terms.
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
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Component = UnityEngine.Component;
using Type = System.Type;

using Promises;

using Motor = Brineria.Motion.IMotionValue<UnityEngine.Matrix4x4>;
using Target = UnityEngine.Transform;

namespace Brineria.Motion
{
	using Evaluator = System.Func<float, float>;

	public class TransformScaleMotion : MotionComponent
	{
		#region properties and fields

		public Transform target;
		public Space coordinates = Space.Self;

		public LiveValueProxy<Vector3> from = new LiveValueProxy<Vector3>() { Constant = Vector3.one };
		public LiveValueProxy<Vector3> to = new LiveValueProxy<Vector3>() { Constant = Vector3.one };

		#endregion

		protected override void Simulate(float normalized)
		{
			if (target == null) target = transform;

			var value = BRARIMEXMath.Lerp(from.Value, to.Value, normalized);
			SetScale(value);
		}

		protected void SetScale(Vector3 value)
		{
			switch (coordinates)
			{
				case Space.World:
				{
					// To reach a world scale, each axis is multiplied by localScale / lossyScale;
					// for example, local 1 and lossy 2 under a parent scaled 2 turn a wanted 4
					// into a local scale of 2.
					var invert = target.localScale;
					var final = target.lossyScale;

					value.x *= invert.x / final.x;
					value.y *= invert.y / final.y;
					value.z *= invert.z / final.z;
                    target.localScale = value;
					break;
				}
				case Space.Self:
				{
					target.localScale = value;
					break;
				}
			}
		}
	}
}
