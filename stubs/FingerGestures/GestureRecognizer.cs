// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
	/// <summary>
	/// When set, a gesture starts only if the delegate allows it.
	/// </summary>
	public GestureRecognizerDelegate Delegate;

	protected virtual void OnEnable()
	{
		FingerGestures.Register(this);
	}

	protected virtual void OnDisable()
	{
		FingerGestures.Unregister(this);
	}

	internal void NotifyStateChanged(Gesture sender)
	{
		OnStateChanged(sender);
	}

	protected virtual void OnStateChanged(Gesture sender)
	{
	}

	protected bool CanBegin(Gesture gesture, FingerGestures.IFingerList touches)
	{
		return Delegate == null || Delegate.CanBegin(gesture, touches);
	}
}
