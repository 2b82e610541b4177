// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.

public class TwistGesture : ContinuousGesture
{
	/// <summary>
	/// Rotation of the line between the two fingers since the last event, in degrees.
	/// </summary>
	public float DeltaRotation { get; internal set; }
}
