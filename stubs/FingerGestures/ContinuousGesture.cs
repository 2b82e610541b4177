// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.

public class ContinuousGesture : Gesture
{
}
