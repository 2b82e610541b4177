// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

/// <summary>
/// Two fingers turning around each other, in roughly opposite directions.
/// </summary>
public class TwistRecognizer : ContinuousGestureRecognizer<TwistGesture>
{
	public float MinDOT = -0.8f;
	public float MinRotation = 15f;

	protected override void UpdateGesture(TwistGesture gesture, FingerGestures.IFingerList touches)
	{
		switch (gesture.State)
		{
			case GestureRecognitionState.Ready:
				if (touches.Count != 2 || !TwoFingerMotion.Opposed(touches[0], touches[1], MinDOT))
					return;
				float turned = TwoFingerMotion.SignedAngle(
					touches[1].StartPosition - touches[0].StartPosition,
					touches[1].Position - touches[0].Position);
				if (Mathf.Abs(turned) < MinRotation || !CanBegin(gesture, touches))
					return;
				gesture.DeltaRotation = 0f;
				gesture.State = GestureRecognitionState.Started;
				break;

			case GestureRecognitionState.Started:
			case GestureRecognitionState.InProgress:
				if (touches.Count != 2)
				{
					gesture.DeltaRotation = 0f;
					gesture.State = GestureRecognitionState.Ended;
					Reset(gesture);
					return;
				}
				float delta = TwoFingerMotion.SignedAngle(
					touches[1].PreviousPosition - touches[0].PreviousPosition,
					touches[1].Position - touches[0].Position);
				if (delta == 0f)
					return;
				gesture.DeltaRotation = delta;
				gesture.State = GestureRecognitionState.InProgress;
				RaiseEvent(gesture);
				break;

			default:
				Reset(gesture);
				break;
		}
	}
}
