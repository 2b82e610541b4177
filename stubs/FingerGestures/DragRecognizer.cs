// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

/// <summary>
/// One finger moving further than MoveTolerance pixels from where it went down.
/// </summary>
public class DragRecognizer : ContinuousGestureRecognizer<DragGesture>
{
	public float MoveTolerance = 5f;

	protected override void UpdateGesture(DragGesture gesture, FingerGestures.IFingerList touches)
	{
		switch (gesture.State)
		{
			case GestureRecognitionState.Ready:
				if (touches.Count != 1)
					return;
				if ((touches[0].Position - touches[0].StartPosition).magnitude < MoveTolerance || !CanBegin(gesture, touches))
					return;
				gesture.DeltaMove = Vector2.zero;
				gesture.State = GestureRecognitionState.Started;
				break;

			case GestureRecognitionState.Started:
			case GestureRecognitionState.InProgress:
				if (touches.Count != 1)
				{
					gesture.DeltaMove = Vector2.zero;
					gesture.State = GestureRecognitionState.Ended;
					Reset(gesture);
					return;
				}
				Vector2 delta = touches[0].Position - touches[0].PreviousPosition;
				if (delta == Vector2.zero)
					return;
				gesture.DeltaMove = delta;
				gesture.State = GestureRecognitionState.InProgress;
				RaiseEvent(gesture);
				break;

			default:
				Reset(gesture);
				break;
		}
	}
}
