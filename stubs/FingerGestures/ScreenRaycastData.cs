// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

public struct ScreenRaycastData
{
	public RaycastHit Hit3D;
}
