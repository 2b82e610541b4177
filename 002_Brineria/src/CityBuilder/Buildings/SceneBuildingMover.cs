/*
 * Forwards pointer callbacks from a scene object to static events, each carrying the building this
 * mover holds. A press raises its event only when the pointer goes down, and hover does nothing.
 * Subclasses override these virtual handlers to change or silence the forwarding.
 */
using System;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using UnityEngine;

namespace CityBuilder.Buildings {
    public class SceneBuildingMover : MonoBehaviour {
        public IPlacingBuilding placingBuilding;
        public static event Action<IPlacingBuilding, Vector2> DraggingBuilding;
        public static event Action<IPlacingBuilding> ClickedOnBuilding;
        public static event Action<IPlacingBuilding> PressedOnBuilding;
        public virtual void OnPress(bool isPressed) {
            if (isPressed) {
                PressedOnBuilding?.Invoke(placingBuilding);
            }
        }
        virtual public void OnClick() {
            
            ClickedOnBuilding?.Invoke(placingBuilding);
        }
        public virtual void OnDrag(Vector2 delta) {
            DraggingBuilding?.Invoke(placingBuilding, delta);
        }
        public virtual void OnHover(bool isOver) {
        }
    }
}
