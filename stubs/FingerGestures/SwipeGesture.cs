// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

public class SwipeGesture : DiscreteGesture
{
	public Vector2 StartPosition { get; internal set; }
	public Vector2 Position { get; internal set; }
}
