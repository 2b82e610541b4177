// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using System;
using UnityEngine;

public abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture, new()
{
	/// <summary>
	/// Name of the message sent to this object for each event, e.g. "OnPinch" for PinchGesture.
	/// </summary>
	public string EventMessageName;

	public event Action<T> OnGesture;

	protected readonly T gesture = new T();

	protected GestureRecognizerTS()
	{
		gesture.Recognizer = this;
	}

	protected virtual void Update()
	{
		UpdateGesture(gesture, FingerGestures.Touches);
	}

	protected abstract void UpdateGesture(T gesture, FingerGestures.IFingerList touches);

	protected virtual void Reset(T gesture)
	{
		gesture.ResetState();
	}

	protected void RaiseEvent(T gesture)
	{
		if (OnGesture != null)
			OnGesture(gesture);

		string message = EventMessageName;
		if (string.IsNullOrEmpty(message))
			message = "On" + typeof(T).Name.Replace("Gesture", string.Empty);
		SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
	}
}
