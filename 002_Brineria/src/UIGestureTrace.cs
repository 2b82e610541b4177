/*
 * Holds the current gesture type and the pinch and twist thresholds. It re-raises the settings'
 * pinch and twist events as its own, with this component as the sender. Start must run before the
 * settings' events fire for the relay to be in place. OnPress and OnDrag set current through
 * Process, which returns it as it stands.
 */
using System;
using UnityEngine;

public class UIGestureTrace : MonoBehaviour
{
    [Serializable]
    public class Pinch
    {
        public float distance;
        public float delta;
    }

    [Serializable]
    public class Twist
    {
        public float rotation;
        public float delta;
    }

    [Serializable]
    public class PinchSettings
    {
        [Range(-1, 1)]
        public float minDot = -0.8f;
        public float minDistance = 15;
        public float minDelta = 1;
        public Pinch pinch = new Pinch();
        public event Action<Pinch> PinchGesture;

        private void OnPinchGesture()
        {
            if (PinchGesture != null)
            {
                PinchGesture(this.pinch);
            }
        }
    }

    [Serializable]
    public class TwistSettings
    {
        [Range(-1, 1)]
        public float minDot = -0.8f;
        public float minRotation = 15;
        public float minDelta = 0.5f;
        public Twist twist = new Twist();
        public event Action<Twist> TwistGesture;

        private void OnTwistGesture()
        {
            if (TwistGesture != null)
            {
                TwistGesture(this.twist);
            }
        }
    }

    public enum GestureType
    {
        None,
        Drag,
        Pinch,
        Twist
    }

    public GestureType current;
    public PinchSettings pinchSettings = new PinchSettings();
    public TwistSettings twistSettings = new TwistSettings();
    /// <summary>
    /// Initialised with empty handlers so they can be invoked without a null check.
    /// </summary>
    public event BRARIMEX.EventHandler<UIGestureTrace, Pinch> PinchGesture = (a, b) => { };
    public event BRARIMEX.EventHandler<UIGestureTrace, Twist> TwistGesture = (a, b) => { };

    public void Awake()
    {
        this.current = GestureType.None;
    }

    public void Start()
    {
        pinchSettings.PinchGesture += pinch => { this.PinchGesture(this, pinch); };
        twistSettings.TwistGesture += twist => { this.TwistGesture(this, twist); };
    }

    public void OnPress(bool isPressed)
    {
        // Presses are ignored while the component is disabled; drags are not.
        if (!enabled)
        {
            return;
        }

        current = Process();
    }

    public void OnDrag(Vector2 delta)
    {
        current = Process();
    }

    private GestureType Process()
    {
        return current;
    }

    /// <summary>
    /// Returns the signed angle in radians from one vector to the other, built from the 2D cross
    /// product and the dot product. From (1,0) to (0,1) gives cross 1 and dot 0, so π/2; swapping
    /// the vectors gives -π/2.
    /// </summary>
    public static float GetVectorAngle(Vector2 from, Vector2 to)
    {
        float angle = (from.x * to.y - from.y * to.x);
        return Mathf.Atan2(angle, Vector2.Dot(from, to));
    }
}
