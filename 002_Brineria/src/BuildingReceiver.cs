using System;
using System.Collections.Generic;

using CityBuilder.Building.Editing;

using BRARIMEX.ServiceLocation;

using UnityEngine;


[Obsolete("", true)]
public class BuildingReceiver : MonoBehaviour
{
    public static event Action<BuildingReceiver> Click;


    public static Dictionary<int, BuildingReceiver> Registry { get; private set; }

    protected static CityBuilder.Building.Editing.ISceneBuildingEditor editor;

    public static CityBuilder.Building.Editing.ISceneBuildingEditor Editor => editor ?? (editor = Services.Get<CityBuilder.Building.Editing.ISceneBuildingEditor>());

    public bool InEditMode => (Editor != null && Editor.InEditMode);


    protected static BRARIMEX.Reactive.PropertyWatch editModeWatch;


    public int entityID;


    static BuildingReceiver()
    {
        Registry = new Dictionary<int, BuildingReceiver>();
    }


    public void Awake()
    {
        Registry[GetInstanceID()] = this;
    }


    public void OnDestroy()
    {
        Registry.Remove(GetInstanceID());
    }


    public void OnPress(bool isPressed)
    {
    }

    public void OnClick()
    {
        // Multiple finger on touch or on editor 2+ mouse click, do not process click.
        if (Input.touchCount > 1) return;

#if UNITY_EDITOR
        if (Input.GetMouseButtonUp(0) == false) return;
#else
        if (Input.GetMouseButtonUp(0) == false) return;
#endif

        if (Input.GetMouseButton(1) || Input.GetMouseButton(2)) return;

        OnClick(this);
    }


    public void OnDrag(Vector2 delta)
    {
        // Register the drag with the Mono Camera Control, so that it may influence the camera's position
        CameraControl.Mono.DeltaMoveUI(delta, false);
    }


    public void SetActive(bool isActive)
    {
        var coll = GetComponent<Collider>(); // Enable/disable collision
        if (coll != null) coll.enabled = isActive;
    }


    protected static void OnClick(BuildingReceiver source)
    {
        if (Click != null) { Click.Invoke(source); }
    }
}
