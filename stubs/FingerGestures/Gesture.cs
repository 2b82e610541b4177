// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.

public class Gesture
{
	private GestureRecognitionState state = GestureRecognitionState.Ready;

	internal GestureRecognizer Recognizer { get; set; }

	public GestureRecognitionState PreviousState { get; private set; }

	/// <summary>
	/// A change of state is reported to the recognizer that owns the gesture.
	/// </summary>
	public GestureRecognitionState State
	{
		get { return state; }
		set
		{
			PreviousState = state;
			state = value;
			if (PreviousState != value && Recognizer != null)
				Recognizer.NotifyStateChanged(this);
		}
	}

	internal void ResetState()
	{
		PreviousState = state;
		state = GestureRecognitionState.Ready;
	}
}
