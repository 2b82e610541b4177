/*
 * Null-safe check that a people item has an instantiated GameObject, which after loading tells
 * success from error.
 */
using UnityEngine;

namespace Brineria.Game.AI {
    public static class RuntimePeopleItemExtenstions {
        public static bool GameObjectReady(this RuntimePeopleItem runtimePeopleItem)
        {
            if (runtimePeopleItem == null) {
                return false;
            }
            
            return runtimePeopleItem.GameObject != null;
        }
    }
}
