// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

public class DragGesture : ContinuousGesture
{
	public Vector2 DeltaMove { get; internal set; }
}
