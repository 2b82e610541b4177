// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

internal static class TwoFingerMotion
{
	/// <summary>
	/// True when both fingers moved from where they went down, and in directions whose dot product
	/// is at most minDot.
	/// </summary>
	public static bool Opposed(FingerGestures.Finger a, FingerGestures.Finger b, float minDot)
	{
		Vector2 moveA = a.Position - a.StartPosition;
		Vector2 moveB = b.Position - b.StartPosition;
		if (moveA == Vector2.zero || moveB == Vector2.zero)
			return false;
		return Vector2.Dot(moveA.normalized, moveB.normalized) <= minDot;
	}

	/// <summary>
	/// Signed angle in degrees from one vector to the other; positive is counter-clockwise.
	/// </summary>
	public static float SignedAngle(Vector2 from, Vector2 to)
	{
		return Mathf.Atan2(from.x * to.y - from.y * to.x, Vector2.Dot(from, to)) * Mathf.Rad2Deg;
	}
}
