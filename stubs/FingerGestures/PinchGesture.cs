// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.

public class PinchGesture : ContinuousGesture
{
	/// <summary>
	/// Change of the distance between the two fingers since the last event, in pixels.
	/// </summary>
	public float Delta { get; internal set; }
}
