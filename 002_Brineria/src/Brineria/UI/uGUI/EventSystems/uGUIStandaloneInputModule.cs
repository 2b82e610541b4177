/*
 * Replaces StandaloneInputModule's mouse sampling so that position, scroll and button states are
 * read from DeviceInput. Each call fills the left-button pointer data and raycasts from it. It
 * then copies that data into the right and middle pointers and records all three buttons' frame
 * states in one MouseState object, which is reused and returned on every call.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace Brineria.UI.uGUI.EventSystems
{
    public class uGUIStandaloneInputModule : StandaloneInputModule
    {
        protected readonly PointerInputModule.MouseState m_MouseState = new PointerInputModule.MouseState();

        protected override PointerInputModule.MouseState GetMousePointerEventData(int id)
        {
            // Populate the left button...
            PointerEventData leftData;
            // The true argument creates pointer data on first use, and created is true only on
            // that call.
            var created = GetPointerData(kMouseLeftId, out leftData, true);

            leftData.Reset();

            // A new pointer starts at the current mouse position, so its first delta is zero; with
            // the mouse at (200,100) and no such step, the first delta could be (200,100).
            if (created)
                leftData.position = DeviceInput.mousePosition;

            Vector2 pos = DeviceInput.mousePosition;
            leftData.delta = pos - leftData.position;
            leftData.position = pos;
            leftData.scrollDelta = DeviceInput.mouseScrollDelta;
            leftData.button = PointerEventData.InputButton.Left;
            // Only the first hit is kept, and the shared cache is cleared right after so it is
            // empty for the next raycast.
            eventSystem.RaycastAll(leftData, m_RaycastResultCache);
            var raycast = FindFirstRaycast(m_RaycastResultCache);
            leftData.pointerCurrentRaycast = raycast;
            m_RaycastResultCache.Clear();

            // copy the apropriate data into right and middle slots
            PointerEventData rightData;
            GetPointerData(kMouseRightId, out rightData, true);
            // Right and middle reuse the left pointer's position, delta, scroll and raycast, and
            // differ only in their button.
            CopyFromTo(leftData, rightData);
            rightData.button = PointerEventData.InputButton.Right;

            PointerEventData middleData;
            GetPointerData(kMouseMiddleId, out middleData, true);
            CopyFromTo(leftData, middleData);
            middleData.button = PointerEventData.InputButton.Middle;

            // Mouse indices 0, 1 and 2 map to the left, right and middle buttons.
            m_MouseState.SetButtonState(PointerEventData.InputButton.Left, StateForMouseButton(0), leftData);
            m_MouseState.SetButtonState(PointerEventData.InputButton.Right, StateForMouseButton(1), rightData);
            m_MouseState.SetButtonState(PointerEventData.InputButton.Middle, StateForMouseButton(2), middleData);

            return m_MouseState;
        }

        // Tools
        protected static PointerEventData.FramePressState StateForMouseButton(int button)
        {
            var pressed = DeviceInput.GetMouseButtonDown(button);
            var released = DeviceInput.GetMouseButtonUp(button);
            // A button pressed and released within the same frame reports PressedAndReleased
            // rather than only one of the two.
            if (pressed && released) return PointerEventData.FramePressState.PressedAndReleased;
            if (pressed) return PointerEventData.FramePressState.Pressed;
            if (released) return PointerEventData.FramePressState.Released;
            return PointerEventData.FramePressState.NotChanged;
        }
    }
}
