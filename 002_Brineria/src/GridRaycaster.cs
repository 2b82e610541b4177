/*
 * Registers itself as a service and turns pointer traces from the uGUIGridRaycaster listener into
 * static grid events. A pointer-up becomes PressOnGrid, a click becomes ClickOnGrid and a drag
 * becomes DragOnGrid. Each fires only for left-mouse input while exactly one pointer is down, and
 * it carries the pointer's world position. It also offers on-demand raycasts of the current input
 * position against the terrain layer. The ClickParser coroutine waits for release, then treats a
 * small screen movement as a click.
 */
using System.Collections;
using CityBuilder.Grid;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using BRARIMEX.ServiceLocation;
using Brineria.UI.uGUI;
using Brineria.Game.UI.uGUI;
using System;
using Brineria.Game;
using Brineria.Game.UI;

public class GridRaycaster : MonoBehaviour
{
    /// <summary>
    /// Resolved to a layer index in Awake, and that index is turned into a mask as 1 &lt;&lt;
    /// _gridLayer for the raycasts below.
    /// </summary>
    protected string GridLayerName = "Terrain";
    public string SFLayer = "SF-UI";
    /// <summary>
    /// Measured in screen pixels and compared squared. A release delta of (3,4) gives 25, which is
    /// within 5*5=25 and counts as a click, while (4,4) gives 32 and does not.
    /// </summary>
    public float dragEpsilon = 5f;

    /// <summary>
    /// The no-op initial handlers let these events be invoked without a null check even when nobody
    /// has subscribed.
    /// </summary>
    public static event Action<Vector3> PressOnGrid = a => { };
    public static event Action<Vector3> DragOnGrid = a => { };
    public static event Action<Vector3> ClickOnGrid = a => { };

    private int _gridLayer;
    private int _sfLayer;
    private bool _clickParserRunning;



    void Awake()
    {
        Services.Bind<GridRaycaster>().ToConstant(this);

        // The listener's event is static, so this subscription must be removed in OnDestroy or it
        // keeps a reference to a destroyed component.
        uGUIGridRaycaster.EventListener.Trace += OnTrace;

        _gridLayer = LayerMask.NameToLayer(GridLayerName);
    }

    void OnDestroy()
    {
        uGUIGridRaycaster.EventListener.Trace -= OnTrace;
    }

    /// <summary>
    /// The switch handles one event type per trace, so at most one of the three flags is set.
    /// PointerDown sets none of them. Every trace is still passed to UIGenericEvents.ProcessEvent
    /// at the end.
    /// </summary>
    private void OnTrace(uGUIEventListener source)
    {
        bool pressed = false;
        bool clicked = false;
        bool dragged = false;
        switch (source.EventType)
        {
            case UnityEngine.EventSystems.EventTriggerType.Drag:

                dragged = source.PointerData.IsLeftMouse();
                // Requiring exactly one pointer means multi-touch gestures such as a two-finger
                // pinch raise no grid event.
                dragged &= UnityEngine.EventSystems.EventSystem.current.GetPointersCount() == 1;

                break;
            case UnityEngine.EventSystems.EventTriggerType.PointerUp:

                pressed = source.PointerData.IsLeftMouse();
                pressed &= UnityEngine.EventSystems.EventSystem.current.GetPointersCount() == 1;

                break;
            case UnityEngine.EventSystems.EventTriggerType.PointerDown:
                break;

            case UnityEngine.EventSystems.EventTriggerType.PointerClick:

                clicked = source.PointerData.IsLeftMouse();
                clicked &= UnityEngine.EventSystems.EventSystem.current.GetPointersCount() == 1;

                break;
            default:
                break;
        }

        if (pressed)
        {
            PressOnGrid(source.PointerData.WorldPosition());
        }
        else if (clicked)
        {
            ClickOnGrid(source.PointerData.WorldPosition());
        }
        else if (dragged)
        {
            DragOnGrid(source.PointerData.WorldPosition());
        }

        UIGenericEvents.ProcessEvent(source);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Only the grid layer is hit-tested, up to 9001 units; returns null when the ray misses the
    /// terrain.
    /// </summary>
    public Vector3? PositionOnGrid()
    {
        var mPos = InputPositionOnScreen;

        RaycastHit hit;

        Ray ray = Camera.main.ScreenPointToRay(mPos);

        if (Physics.Raycast(ray, out hit, 9001f, 1 << _gridLayer))
        {
           return hit.point;
        }

        return null;
    }

    public Vector3 InputPositionOnScreen
    {
        get
        {
            // Exactly one touch uses that touch; zero touches or several fall back to
            // Input.mousePosition.
            int count = Input.touchCount;
            switch (count)
            {
                case 1:
                    return Input.GetTouch(0).position;
                default:
                    return Input.mousePosition;
            }
        }
    }

    public bool InputDown
    {
        get
        {
            return uGUIGridRaycaster.EventListener.IsDown;
        }
    }

    /// <summary>
    /// The flag marks the coroutine as running from start to end. The start position is sampled
    /// before waiting for release, so the delta covers the whole press.
    /// </summary>
    private IEnumerator ClickParser()
    {
        _clickParserRunning = true;

        if (ClickOnGrid != null)
        {
            //Get current Input position on screen
            Vector3 mPos = InputPositionOnScreen;

            //Wait until the player removes their finger from the touch screen
            while (InputDown)
            {
                //Wait for next frame
                yield return null;
            }

            //Get the updated Input position
            Vector3 mNewPos = InputPositionOnScreen;

            //Compare the positions. If the delta is tiny, its considered a tap/click, rather than a hold.
            var mDelta = (mNewPos - mPos);
            if (mDelta.sqrMagnitude <= dragEpsilon * dragEpsilon)
            {

                RaycastHit mHit = new RaycastHit();
                Ray mRay = Camera.main.ScreenPointToRay(mNewPos);

                bool canContinue = true;
                if (canContinue)
                {
                    // The click only goes through when the back raycaster's listener reports the
                    // pointer over it or down on it.
                    canContinue &= uGUIBackRaycaster.EventListener.IsOver || uGUIBackRaycaster.EventListener.IsDown;
                }

                if (canContinue && Physics.Raycast(mRay, out mHit, 9001f, 1 << _gridLayer))
                {
                        ClickOnGrid(mHit.point);
                }
            }
        }

        // This is reached on every path, including when the move was too large or the ray missed
        // the terrain.
        _clickParserRunning = false;
    }
}
