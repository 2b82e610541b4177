// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

/// <summary>
/// Two fingers moving apart or together, in roughly opposite directions.
/// </summary>
public class PinchRecognizer : ContinuousGestureRecognizer<PinchGesture>
{
	public float MinDOT = -0.8f;
	public float MinDistance = 15f;

	protected override void UpdateGesture(PinchGesture gesture, FingerGestures.IFingerList touches)
	{
		switch (gesture.State)
		{
			case GestureRecognitionState.Ready:
				if (touches.Count != 2 || !TwoFingerMotion.Opposed(touches[0], touches[1], MinDOT))
					return;
				float spread = Vector2.Distance(touches[0].Position, touches[1].Position)
					- Vector2.Distance(touches[0].StartPosition, touches[1].StartPosition);
				if (Mathf.Abs(spread) < MinDistance || !CanBegin(gesture, touches))
					return;
				gesture.Delta = 0f;
				gesture.State = GestureRecognitionState.Started;
				break;

			case GestureRecognitionState.Started:
			case GestureRecognitionState.InProgress:
				if (touches.Count != 2)
				{
					gesture.Delta = 0f;
					gesture.State = GestureRecognitionState.Ended;
					Reset(gesture);
					return;
				}
				float delta = Vector2.Distance(touches[0].Position, touches[1].Position)
					- Vector2.Distance(touches[0].PreviousPosition, touches[1].PreviousPosition);
				if (delta == 0f)
					return;
				gesture.Delta = delta;
				gesture.State = GestureRecognitionState.InProgress;
				RaiseEvent(gesture);
				break;

			default:
				Reset(gesture);
				break;
		}
	}
}
