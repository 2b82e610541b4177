// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks the fingers down this frame from Input's touches and keeps the enabled recognizers.
/// </summary>
public class FingerGestures : MonoBehaviour
{
	public interface IFingerList
	{
		int Count { get; }
		Finger this[int index] { get; }
	}

	public sealed class Finger
	{
		public int Index { get; internal set; }
		public Vector2 StartPosition { get; internal set; }
		public Vector2 PreviousPosition { get; internal set; }
		public Vector2 Position { get; internal set; }
	}

	private sealed class FingerList : List<Finger>, IFingerList
	{
	}

	private static readonly List<GestureRecognizer> recognizers = new List<GestureRecognizer>();
	private static readonly FingerList touches = new FingerList();
	private static readonly Dictionary<int, Finger> fingersById = new Dictionary<int, Finger>();
	private static int updatedFrame = -1;

	public static IList<GestureRecognizer> RegisteredGestureRecognizers
	{
		get { return recognizers; }
	}

	public static IFingerList Touches
	{
		get
		{
			if (updatedFrame != Time.frameCount)
			{
				updatedFrame = Time.frameCount;
				ReadTouches();
			}
			return touches;
		}
	}

	internal static void Register(GestureRecognizer recognizer)
	{
		if (!recognizers.Contains(recognizer))
			recognizers.Add(recognizer);
	}

	internal static void Unregister(GestureRecognizer recognizer)
	{
		recognizers.Remove(recognizer);
	}

	/// <summary>
	/// Only Input's touches are read, so in this stub the mouse never makes a finger, unlike
	/// FingerGestures, which takes its fingers from an input provider, a mouse one included.
	/// </summary>
	private static void ReadTouches()
	{
		touches.Clear();
		for (int i = 0, count = Input.touchCount; i < count; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				continue;

			Finger finger;
			if (touch.phase != TouchPhase.Began && fingersById.TryGetValue(touch.fingerId, out finger))
			{
				finger.PreviousPosition = finger.Position;
			}
			else
			{
				finger = new Finger { Index = touch.fingerId, StartPosition = touch.position, PreviousPosition = touch.position };
				fingersById[touch.fingerId] = finger;
			}
			finger.Position = touch.position;
			touches.Add(finger);
		}

		if (fingersById.Count != touches.Count)
		{
			fingersById.Clear();
			foreach (Finger finger in touches)
				fingersById[finger.Index] = finger;
		}
	}
}
