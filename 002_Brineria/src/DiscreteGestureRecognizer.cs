/*
 * Recognizes gestures that complete in one step, raising their event only when a gesture reaches
 * Ended and staying silent for every other state change.
 */
using UnityEngine;

public abstract class DiscreteGestureRecognizer<T> : GestureRecognizerTS<T> where T : DiscreteGesture, new()
{
    protected DiscreteGestureRecognizer()
    {
    }

    protected override void OnStateChanged( Gesture sender )
    {
        base.OnStateChanged(sender);

        T gesture = (T)sender;
        if (gesture.State == GestureRecognitionState.Ended)
        {
            RaiseEvent(gesture);
        }
    }
}
