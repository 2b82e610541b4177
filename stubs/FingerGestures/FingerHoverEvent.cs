// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.

public class FingerHoverEvent
{
	public FingerHoverPhase Phase { get; internal set; }
}
