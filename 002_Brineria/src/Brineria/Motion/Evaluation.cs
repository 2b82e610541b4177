/*
 * Supplies per-type interpolation of the form x + (y - x) * t, with one shared native instance per
 * value type. The first use of Evaluation<T> runs a static constructor that touches each concrete
 * subclass, and their own static constructors register themselves in native. GetNative returns
 * that registration, or falls back to the calculator-based Generic version.
 */
using System.Linq;

using UnityEngine;
using BRARIMEX;

namespace Brineria.Motion
{
	public abstract class Evaluation<T>
	{
		/// <summary>
		/// Static per closed generic type, so Evaluation&lt;float&gt;.native and
		/// Evaluation&lt;Vector3&gt;.native are separate slots.
		/// </summary>
		protected static Evaluation<T> native;
		public static readonly Evaluation<T> Generic = new GenericEvaluation();

		private sealed class GenericEvaluation : Evaluation<T>
		{
			public override T Evaluate(T x, T y, float t)
			{
				return BRARIMEX.Calculator<T>.Default.Sum(x, BRARIMEX.Calculator<T>.Default.Factor(BRARIMEX.Calculator<T>.Default.Diff(y, x), t));
			}
		}

		public abstract T Evaluate(T x, T y, float t);

		static Evaluation()
		{
			// Each Initialize body is empty; calling it is enough to run that subclass's static
			// constructor, which assigns native.
			FloatEvaluation.Initialize();
			Vector2Evaluation.Initialize();
			Vector3Evaluation.Initialize();
			Matrix4x43Evaluation.Initialize();
		}

		public static Evaluation<T> GetNative()
		{
			if (native != null) return native;

			Debug.LogError("Can't find native implementation of " + typeof(Evaluation<T>));
			// Generic is cached after the first miss, so the error is logged only on the first
			// request for an unsupported type.
			native = Generic;

			return native;
		}
	}

	public sealed class FloatEvaluation : Evaluation<float>
	{
		static FloatEvaluation()
		{
			FloatEvaluation.native = new FloatEvaluation();
		}

		public static void Initialize()
		{
		}

		public override float Evaluate(float x, float y, float t)
		{
			// Example: Evaluate(2, 6, 0.25) gives 2 + 4 * 0.25 = 3; a t outside 0..1 extrapolates.
			return x + (y - x) * t;
		}
	}

	public sealed class Vector2Evaluation : Evaluation<Vector2>
	{
		static Vector2Evaluation()
		{
			Vector2Evaluation.native = new Vector2Evaluation();
		}

		public static void Initialize()
		{
		}

		public override Vector2 Evaluate(Vector2 x, Vector2 y, float t)
		{
			// x is a copy of the caller's struct, so writing its fields leaves the caller's vector
			// untouched.
			x.x = x.x + (y.x - x.x) * t;
			x.y = x.y + (y.y - x.y) * t;
			return x;
		}
	}

	public sealed class Vector3Evaluation : Evaluation<Vector3>
	{
        public static readonly Evaluation<Vector3> Euler = new EulerEvalution();

        private sealed class EulerEvalution : Evaluation<Vector3>
        {
            public override Vector3 Evaluate(Vector3 x, Vector3 y, float t)
            {
                // Each component goes through BRARIMEXMath.LerpAngle rather than the straight
                // formula used by Evaluate below.
                x.x = BRARIMEXMath.LerpAngle(x.x, y.x, t);
                x.y = BRARIMEXMath.LerpAngle(x.y, y.y, t);
                x.z = BRARIMEXMath.LerpAngle(x.z, y.z, t);
                return x;
            }
        }

        static Vector3Evaluation()
		{
			native = new Vector3Evaluation();
		}

		public static void Initialize()
		{
		}

		public override Vector3 Evaluate(Vector3 x, Vector3 y, float t)
		{
			x.x = x.x + (y.x - x.x) * t;
			x.y = x.y + (y.y - x.y) * t;
			x.z = x.z + (y.z - x.z) * t;

			return x;
		}
	}
}
