using Brineria.Game.UI;
using Brineria.UI.uGUI;
using UnityEngine;

[DisallowMultipleComponent]
public class NGUIFallThrough : MonoBehaviour
{
    public CameraGestures gestures;
    public bool debug = false;

    /// <summary>
    /// Instance to send event signals through to auto-track touch state.
    /// </summary>
    protected Brineria.UIFocusReason focusReason;

    /// <summary>
    /// Field initializer reads the screen size at construction time; OnValidate clamps it again
    /// later.
    /// </summary>
    public Rect rect = new Rect(0f, 0f, Screen.width, Screen.height);

    #region Monobehaviour interface

    protected void Start()
    {
        // The handler is added in Start and removed in OnDestroy, so each instance holds
        // one subscription while it exists.
        uGUIBackRaycaster.EventListener.Trace += UIGenericEvents.ProcessEvent;
    }

    protected void OnDestroy()
    {
        uGUIBackRaycaster.EventListener.Trace -= UIGenericEvents.ProcessEvent;
    }

    /// <summary>
    /// Adjust this touch zone, if already in this touch zone.
    /// </summary>
    protected void OnEnable()
    {
        OnValidate();
    }

    /// <summary>
    /// Simple validation for component settings.
    /// </summary>
    protected void OnValidate()
    {
        // Only the size is clamped to the screen; the position is left unchanged.
        if (rect.width > UnityEngine.Screen.width)
            rect.width = UnityEngine.Screen.width;
        if (rect.height > UnityEngine.Screen.height)
            rect.height = UnityEngine.Screen.height;
    }

    /// <summary>
    /// The main camera for this scene and game state.
    /// </summary>
    protected static CameraControl PlayerCamera
    {
        get { return CameraControl.Mono; }
    }
    #endregion


    protected Brineria.UIFocusReason GetFocusReason(uGUIEventListener source, Brineria.UIFocusEventType eventType)
    {
        // One reason object is reused for every event, so callers must not keep it past the
        // current event.
        if (focusReason == null)
            focusReason = new Brineria.UIFocusReason();

        focusReason.EventData = source.EventData;
        focusReason.FocusEventID = eventType;
        return focusReason;
    }
}
