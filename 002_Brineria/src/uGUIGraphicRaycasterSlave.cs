/*
 * A GraphicRaycaster that can take its event camera, sort priorities and blocking settings from
 * another raycaster, the driver. This canvas is then raycast and ordered as if it belonged to the
 * driver. Without a driver, it behaves like a plain GraphicRaycaster.
 */
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class uGUIGraphicRaycasterSlave : GraphicRaycaster
{
    protected Canvas cacheCanvas;
    protected GraphicRaycaster driver;

    public GraphicRaycaster Driver
    {
        get
        {
            return driver;
        }
        set
        {
            // Assigning the raycaster itself clears the driver. Otherwise the overridden getters
            // would call themselves without end.
            driver = value == this ? null : value;
        }
    }

    public Canvas Canvas
    {
        get
        {
            if (cacheCanvas != null)
                return cacheCanvas;

            cacheCanvas = this.GetComponentQuick<Canvas>();
            return cacheCanvas;
        }
    }

    public override Camera eventCamera
    {
        get
        {
            return driver ? driver.eventCamera : base.eventCamera;
        }
    }

    public override int renderOrderPriority
    {
        get
        {
            return driver ? driver.renderOrderPriority : base.renderOrderPriority;
        }
    }

    public override int sortOrderPriority
    {
        get
        {
            return driver ? driver.sortOrderPriority : base.sortOrderPriority;
        }
    }

    public override void Raycast(PointerEventData eventData, System.Collections.Generic.List<RaycastResult> resultAppendList)
    {
        var canvas = Canvas;
        // A missing or inactive canvas adds no results.
        if (canvas == null || !canvas.isActiveAndEnabled)
            return;

        if (driver != null)
        {
            // The blocking settings are copied on every raycast, so changes made on the driver
            // apply from the next event.
            blockingObjects = driver.blockingObjects;
            ignoreReversedGraphics = driver.ignoreReversedGraphics;
        }

        base.Raycast(eventData, resultAppendList);
    }
}
