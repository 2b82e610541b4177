using System;
using UnityEngine;

namespace BRARIMEX
{
	public static class BRARIMEXMath
	{
		public const float Epsilon = 1e-06f;

		public static readonly System.Random Random = new System.Random();

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static float Max(float a, float b, float c)
		{
			return Max(Max(a, b), c);
		}

		public static int Abs(int value)
		{
			return value < 0 ? -value : value;
		}

		public static float Abs(float value)
		{
			return value < 0 ? -value : value;
		}

		public static float Sign(float value)
		{
			return value < 0f ? -1f : 1f;
		}

		public static float Round(float value)
		{
			return (float) Math.Round(value);
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		/// <summary>
		/// Returns true when the value had to be changed.
		/// </summary>
		public static bool Clamp(ref int value, int min, int max)
		{
			var clamped = Clamp(value, min, max);
			var changed = clamped != value;
			value = clamped;
			return changed;
		}

		public static bool Clamp(ref float value, float min, float max)
		{
			var clamped = Clamp(value, min, max);
			var changed = clamped != value;
			value = clamped;
			return changed;
		}

		public static float Clamp01(this float value)
		{
			return Clamp(value, 0f, 1f);
		}

		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp01(t);
		}

		public static int Lerp(int from, int to, float t)
		{
			return (int) (from + (to - from) * Clamp01(t));
		}

		public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
		{
			t = Clamp01(t);
			return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
		}

		public static float LerpAngle(float from, float to, float t)
		{
			return from + DeltaAngle(from, to) * Clamp01(t);
		}

		/// <summary>
		/// The angle normalised into (-180, 180].
		/// </summary>
		public static float Angle(float angle)
		{
			angle %= 360f;
			if (angle > 180f) angle -= 360f;
			else if (angle <= -180f) angle += 360f;
			return angle;
		}

		/// <summary>
		/// The angle between two directions, in radians.
		/// </summary>
		public static float Angle(Vector3 from, Vector3 to)
		{
			var length = Math.Sqrt((double) from.sqrMagnitude * to.sqrMagnitude);
			if (length < Epsilon)
				return 0f;
			var cos = Vector3.Dot(from, to) / length;
			return (float) Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
		}

		public static float DeltaAngle(float from, float to)
		{
			return Angle(to - from);
		}

		public static Vector3 Euler(Vector3 euler)
		{
			return new Vector3(Angle(euler.x), Angle(euler.y), Angle(euler.z));
		}

		public static Vector3 DeltaEuler(Vector3 from, Vector3 to)
		{
			return new Vector3(DeltaAngle(from.x, to.x), DeltaAngle(from.y, to.y), DeltaAngle(from.z, to.z));
		}

		public static bool IsZero(float value)
		{
			return IsZero(value, Epsilon);
		}

		public static bool IsZero(this float value, float epsilon)
		{
			return Abs(value) <= epsilon;
		}

		public static bool Approximately(float a, float b)
		{
			return Approximately(a, b, Epsilon);
		}

		public static bool Approximately(float a, float b, float epsilon)
		{
			return Abs(a - b) <= epsilon;
		}

		public static bool Approximately(Vector3 a, Vector3 b, float epsilon)
		{
			return Approximately(a.x, b.x, epsilon) && Approximately(a.y, b.y, epsilon) && Approximately(a.z, b.z, epsilon);
		}

		public static int ApproximatelyCompare(float a, float b, float epsilon)
		{
			if (Approximately(a, b, epsilon))
				return 0;
			return a < b ? -1 : 1;
		}

		public static void Swap<T>(ref T a, ref T b)
		{
			var t = a;
			a = b;
			b = t;
		}

		public static uint NextPow2(uint value)
		{
			if (value == 0)
				return 1;
			value--;
			value |= value >> 1;
			value |= value >> 2;
			value |= value >> 4;
			value |= value >> 8;
			value |= value >> 16;
			return value + 1;
		}

		public static Vector2 GetPoint(Rect rect, float x, float y)
		{
			return new Vector2(rect.x + rect.width * x, rect.y + rect.height * y);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime, float maxSpeed)
		{
			return Vector3.SmoothDamp(current, target, ref velocity, smoothTime, maxSpeed);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			return Vector3.SmoothDamp(current, target, ref velocity, smoothTime, maxSpeed, deltaTime);
		}

		public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 velocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref velocity, smoothTime, float.PositiveInfinity);
		}

		public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 velocity, float smoothTime, float maxSpeed)
		{
			var vx = velocity.x;
			var vy = velocity.y;
			var x = Mathf.SmoothDamp(current.x, target.x, ref vx, smoothTime, maxSpeed);
			var y = Mathf.SmoothDamp(current.y, target.y, ref vy, smoothTime, maxSpeed);
			velocity = new Vector2(vx, vy);
			return new Vector2(x, y);
		}

		public static Vector3 SmoothDampDirection(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			return Vector3.SmoothDamp(current, target, ref velocity, smoothTime, maxSpeed, deltaTime).normalized;
		}

		/// <summary>
		/// Crosses the line (p1, d1) with the line (p2, d2) lying in the same plane. Returns the
		/// distance along d1 to the cross point, or -1 when the lines are parallel.
		/// </summary>
		public static float CoplanarLineLineCross(Vector3 p1, Vector3 d1, Vector3 p2, Vector3 d2, out Vector3 cross)
		{
			var n = Vector3.Cross(d1, d2);
			var sqr = n.sqrMagnitude;
			if (sqr < Epsilon)
			{
				cross = p1;
				return -1f;
			}
			var t = Vector3.Dot(Vector3.Cross(p2 - p1, d2), n) / sqr;
			cross = p1 + d1 * t;
			return t;
		}
	}
}
