/*
 * Adapts the generic recognizer to gestures that run over time. On each state change it raises the
 * gesture's event when the gesture starts or ends. A failure raises an event only if the gesture
 * had already left the Ready state.
 */
using UnityEngine;

public abstract class ContinuousGestureRecognizer<T> : GestureRecognizerTS<T>
    where T : ContinuousGesture, new()
{
    protected ContinuousGestureRecognizer()
    {
    }

    protected override void Reset(T gesture)
    {
        base.Reset(gesture);
    }

    protected override void OnStateChanged(Gesture sender)
    {
        base.OnStateChanged(sender);

        T gesture = (T)sender;
        switch (gesture.State)
        {
            case GestureRecognitionState.Started:
                RaiseEvent(gesture);
                break;

            case GestureRecognitionState.Ended:
                RaiseEvent(gesture);
                break;

            case GestureRecognitionState.Failed:
                // A gesture that fails straight from Ready was never announced as started, so it
                // raises no event; other states not listed here raise nothing in this override.
                if (gesture.PreviousState != GestureRecognitionState.Ready)
                    RaiseEvent(gesture);
                break;
        }
    }
}
