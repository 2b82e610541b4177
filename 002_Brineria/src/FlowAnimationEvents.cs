/*
 * Handles Unity animation events raised by a character's clips. Unity calls the lowercase public
 * methods by the event's function name, and they change the character's outfit or spawn pooled
 * props. Outfit changes go through the NpcOutfitter on the same GameObject. Props come from
 * RuntimePeopleItemPool and go back through ReturnGameObject, and AlphaComponent fades them in and
 * out. Timed steps are scheduled with PromiseHelpers delays, so a method usually returns before
 * its effect ends. Items that must outlive one event are kept in savedItems under a variable name,
 * so later events can reattach, message, animate or remove them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CompositeNPC;
using CityBuilder.Buildings.Wrappers;
using MonobehaviorExtensions;
using Brineria.IO;
using Brineria.Game.AI;
using Brineria.Game;
using BRARIMEX;
using Promises;

/// <summary>
/// Events processor for the animations in flow states
// !!!DO NOT CHANGE our anim event functions without references checks!!!
/// </summary>
[RequireEditor(typeof(FlowAnimationEvents))]
public class FlowAnimationEvents : MonoBehaviour {

    /// <summary>
    /// Equips an item on the character.
    /// </summary>
    /// <param name="animationEvent">Animation event.</param>
    public void equipitem(AnimationEvent animationEvent) {
        // The string parameter has the form "slot-item", split on '-', so "hand-hoe" gives slot
        // "hand" and item "hoe". Any other number of parts makes the event do nothing, which means
        // neither name can contain a hyphen.
        string stringParameter = animationEvent.stringParameter;
        float floatParameter = animationEvent.floatParameter;
        string[] parameters = stringParameter.Split('-');
        if (parameters.Length != 2) {
            return;
        }
        string slotName = parameters[0];
        string itemName = parameters[1];

        NpcOutfitter npcOutfitter = gameObject.GetComponent<NpcOutfitter>();
        if (npcOutfitter == null) {
            Debug.LogError("No NpcOutfitter component on gameobject " + gameObject.name);
            return;
        }

        // ApplyItem puts the named item into the slot. The fade to full alpha over floatParameter
        // seconds starts only when the item's GameObject is ready.
        RuntimePeopleItem newItem = npcOutfitter.ApplyItem(slotName, itemName);
        if (newItem.GameObjectReady()) {
            AlphaComponent.Begin(newItem.GameObject, 1f, floatParameter);
        }
    }

    /// <summary>
    /// Equips an item on the character.
    /// </summary>
    /// <param name="animationEvent">Animation event.</param>
    public void equipitemtype(AnimationEvent animationEvent) {
        // Same steps and parameter format as equipitem; only the logged error text differs.
        string stringParameter = animationEvent.stringParameter;
        float floatParameter = animationEvent.floatParameter;
        string[] parameters = stringParameter.Split('-');
        if (parameters.Length != 2) {
            return;
        }
        string slotName = parameters[0];
        string itemName = parameters[1];

        NpcOutfitter npcOutfitter = gameObject.GetComponent<NpcOutfitter>();
        if (npcOutfitter == null) {
            Debug.LogError("Not peopleview component on gameobject " + gameObject.name);
            return;
        }

        RuntimePeopleItem newItem = npcOutfitter.ApplyItem(slotName, itemName);
        if (newItem.GameObjectReady()) {
            AlphaComponent.Begin(newItem.GameObject, 1f, floatParameter);
        }
    }

    /// <summary>
    /// The slot comes from the string parameter as-is. The item fades to alpha 0 over
    /// floatParameter seconds, and the slot is emptied after the same delay so the fade can finish
    /// first. The emptying is scheduled even when no GameObject is ready, so the slot is cleared
    /// either way.
    /// </summary>
    public void unequipitem(AnimationEvent animationEvent) {
        string slot = animationEvent.stringParameter;
        float time = animationEvent.floatParameter;
        NpcOutfitter outfitter = gameObject.GetComponent<NpcOutfitter>();
        if (outfitter == null) {
            Debug.LogError("Not peopleview component on gameobject " + gameObject.name);
            return;
        }
        RuntimePeopleItem runtimeItem = outfitter.GetItem(slot);
        if (runtimeItem.GameObjectReady()) {
            AlphaComponent.Begin(runtimeItem.GameObject, 0f, time);
        }
        PromiseHelpers.Delay(time).Done(() => outfitter.EmptySlot(slot));
    }

    /// <summary>
    /// Same fade-then-empty timing as unequipitem, but the slot comes from the int parameter
    /// through PeopleItemPosition.FromInt. Here the slot is emptied only when the item's GameObject
    /// is ready.
    /// </summary>
    public void unequipslot(AnimationEvent animationEvent) {
        string slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
        float time = animationEvent.floatParameter;
        NpcOutfitter outfitter = gameObject.GetComponent<NpcOutfitter>();
        if (outfitter == null) {
            Debug.LogError("Not peopleview component on gameobject " + gameObject.name);
            return;
        }
        RuntimePeopleItem runtimeItem = outfitter.GetItem(slot);
        if (runtimeItem.GameObjectReady()) {
            AlphaComponent.Begin(runtimeItem.GameObject, 0f, time);
            PromiseHelpers.Delay(time).Done(() => outfitter.EmptySlot(slot));
        }
    }

    public void equipslot(AnimationEvent animationEvent) {
        Debug.LogError("Animation event with equipslot is not supported");
        string slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
        float time = animationEvent.floatParameter;
        NpcOutfitter outfitter = gameObject.GetComponent<NpcOutfitter>();
        if (outfitter == null) {
            Debug.LogError("Not NpcOutfitter component on gameobject " + gameObject.name);
            return;
        }
        if (outfitter.defaultOutfit == null) {
            Debug.LogError("No default outfit in outfitter " + gameObject.name);
            return;
        }
        // Takes the first default-outfit entry for this slot. When there is none, FirstOrDefault
        // yields null and that null is what gets passed to ApplyItem.
        PeopleItemEntity item = outfitter.defaultOutfit.items.FirstOrDefault(x => x.slot == slot);
        RuntimePeopleItem newItem = outfitter.ApplyItem(slot, item);
        if (newItem.GameObjectReady()) {
            AlphaComponent.Begin(newItem.GameObject, 1f, time);
        }
    }

    /// <summary>
    /// Clears the item's parent so it stays in the world where it is, then stores it under the
    /// variable name for attachslot. An existing entry with that name is overwritten.
    /// </summary>
    public void deattachslot(AnimationEvent animationEvent) {
        string slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
        string variableName = animationEvent.stringParameter;
        NpcOutfitter outfitter = gameObject.GetComponent<NpcOutfitter>();
        if (outfitter == null) {
            Debug.LogError("Not peopleview component on gameobject " + gameObject.name);
            return;
        }
        RuntimePeopleItem item = outfitter.GetItem(slot);
        if (item.GameObjectReady()) {
            item.GameObject.transform.parent = null;
            savedItems[variableName] = item;
        }
    }

    public void attachslot(AnimationEvent animationEvent) {
        string slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
        string variableName = animationEvent.stringParameter;
        NpcOutfitter outfitter = gameObject.GetComponent<NpcOutfitter>();
        if (outfitter == null) {
            Debug.LogError("Not peopleview component on gameobject " + gameObject.name);
            return;
        }
        // Reparents the saved item to the slot's bone and drops the entry. An unknown name does
        // nothing.
        Transform boneSlot = outfitter.GetBoneByPosition(slot);
        RuntimePeopleItem saved = savedItems.TryGet(variableName);
        if (saved != null) {
            saved.GameObject.transform.parent = (boneSlot);
            savedItems.Remove(variableName);
        }
    }

    /// <summary>
    /// Spawns a pooled prefab at the bone's pose and keeps copying that pose each time the loop
    /// runs. After floatParameter seconds it returns the prop to the pool. The prop is not
    /// parented, so it follows the bone only through this copying.
    /// </summary>
    public void attachanddestroy(AnimationEvent animationEvent) {
        string slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
        string prefabName = animationEvent.stringParameter;
        float seconds = animationEvent.floatParameter;
        NpcOutfitter outfitter = gameObject.GetComponent<NpcOutfitter>();
        if (outfitter == null) {
            Debug.LogError("Not peopleview component on gameobject " + gameObject.name);
            return;
        }
        Transform boneSlot = outfitter.GetBoneByPosition(slot);
        RuntimePeopleItem item = GetGameObject(prefabName);
        if (item == null) {
            return;
        }
        item.Load();
        // The delay callback sets this flag, and the While condition reads it to end the follow
        // loop and trigger the return to the pool.
        Box<bool> canDespawn = new Box<bool>();
        canDespawn.value = false;
        item.GameObject.transform.position = boneSlot.position;
        item.GameObject.transform.rotation = boneSlot.rotation;
        EnableEmission(item.GameObject);
        item.GameObject.SetActive(true);
        PromiseHelpers.Delay(seconds).Done(() => {
            canDespawn.value = true;
        });
        PromiseHelpers.While(()=>!canDespawn.value, delegate() {
            if (item != null && boneSlot != null) {
                item.GameObject.transform.position = boneSlot.position;
                item.GameObject.transform.rotation = boneSlot.rotation;
            }
        }).Done(() => {
            ReturnGameObject(item);
        });
    }

    /// <summary>
    /// The item is not named in the event. It is looked up in FlowSettingsConfig from the
    /// character's building name plus the action string, and a missing building or match stops with
    /// an error.
    /// </summary>
    public void equipslotcustom(AnimationEvent animationEvent) {
        string slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
        float time = animationEvent.floatParameter;
        string action = animationEvent.stringParameter;
        NpcOutfitter outfitter = gameObject.GetComponent<NpcOutfitter>();
        if (outfitter == null) {
            Debug.LogError("Not peopleview component on gameobject " + gameObject.name);
            return;
        }
        string buildingName = GetBuildingName();
        if (buildingName == null) {
            Debug.LogError("Unable to link the characer " + gameObject + " to any building");
            return;
        }
        string itemName = FlowSettingsConfig.Lazy.ItemNameByBuildingAction(buildingName, action);
        if (itemName == null) {
            Debug.LogError("Unable to find the item by action " + action + " and building name " + buildingName);
            return;
        }
        RuntimePeopleItem item = outfitter.ApplyItem(slot, itemName);
        if (item.GameObjectReady()) {
            AlphaComponent.Begin(item.GameObject, 1f, time);
        }
    }

    public void broadcastmessage(string message) {
        // Forwards the message to every component on this object and its children; no receiver is
        // required.
        gameObject.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
    }

    public void tweendisappearing(float seconds) {
        // Fades the whole character from alpha 1 to 0 over the given seconds; tweenappearing does
        // the reverse.
        AlphaComponent.Fade(gameObject, 1f, 0f, seconds);
    }

    public void tweenappearing(float seconds) {
        AlphaComponent.Fade(gameObject, 0f, 1f, seconds);
    }

    public void disappear() {
        // A zero duration makes these changes instant.
        AlphaComponent.Begin(gameObject, 0f, 0f);
    }

    public void appear() {
        AlphaComponent.Begin(gameObject, 1f, 0f);
    }

    /// <summary>
    /// Spawns an item and attaches it to the given transform by name, without any specific slot
    /// </summary>
    /// <param name="animationEvent">Animation event.</param>
    public void spawnitem(AnimationEvent animationEvent) {
        // Format "bone-prefab". The bone is searched for by name in this character's hierarchy,
        // not looked up by outfit slot.
        string stringParameter = animationEvent.stringParameter;
        float floatParameter = animationEvent.floatParameter;
        string[] parameters = stringParameter.Split('-');
        if (parameters.Length != 2) {
            return;
        }
        string boneName = parameters[0];
        Transform boneSlot = TransformExtensionMethods.Search(transform, boneName);
        if (boneSlot == null) {
            Debug.LogError("Unable to find a bone by name " + boneName);
            return;
        }
        RuntimePeopleItem item = GetGameObject(parameters[1]);
        if (item == null) {
            return;
        }
        item.Load();
        if (item.GameObjectReady()) {
            // Parenting to the bone and then clearing the parent places the prop from the bone but
            // leaves it free, so it does not move with the bone afterwards.
            item.GameObject.ChildTo(boneSlot);
            item.GameObject.transform.parent = (null);
            EnableEmission(item.GameObject);
            item.GameObject.SetActive(true);
            // The prop is shown at once. After floatParameter seconds it fades out over 1 second
            // and then returns to the pool. For example, 2 gives visible 0–2 s, fading 2–3 s,
            // pooled at 3 s.
            AlphaComponent.Fade(item.GameObject, 0f, 1f, 0f);
            PromiseHelpers.Delay(floatParameter).Done(() => {
                AlphaComponent.Begin(item.GameObject, 0f, 1f);
                PromiseHelpers.Delay(1f).Done(() => ReturnGameObject(item));
            });
        }
    }

    public void spawnandsave(AnimationEvent animationEvent) {
        Transform boneSlot = GetTransformByInt(animationEvent.intParameter);
        if (boneSlot == null) {
            Debug.LogError("Unable to get slot by int " + animationEvent.intParameter);
            return;
        }
        float seconds = animationEvent.floatParameter;
        // Format "variable-prefab": the variable name comes first, the reverse of the slot-first
        // order in equipitem.
        string[] parameters = animationEvent.stringParameter.Split('-');

        if (parameters.Length != 2) {
            return;
        }
        string prefabName = parameters[1];
        string variableName = parameters[0];
        RuntimePeopleItem item = GetGameObject(prefabName);
        if (item == null) {
            return;
        }
        item.Load();
        if (item.GameObjectReady()) {
            item.GameObject.SetActive(true);
            // Forces the prop transparent, then fades it in over floatParameter seconds.
            AlphaComponent.Fade(item.GameObject, 1f, 0f, 0f);
            AlphaComponent.Fade(item.GameObject, 0f, 1f, seconds);
            // An item already saved under the same name goes back to the pool before it is
            // replaced, so the old prop is not left out of the pool.
            RuntimePeopleItem existingItem = savedItems.TryGet(variableName);
            if (existingItem != null) {
                ReturnGameObject(existingItem);
            }
            item.GameObject.ChildTo(boneSlot);
            savedItems[variableName] = item;
            item.GameObject.transform.parent = (null);
        }
    }

    /// <summary>
    /// An empty name only logs an error; the lookup still runs and then reports the missing item.
    /// </summary>
    public void removesaved(AnimationEvent animationEvent) {
        if (string.IsNullOrEmpty(animationEvent.stringParameter)) {
            Debug.LogError("Trying to remove an item with nullorempty variable name ");
        }
        RuntimePeopleItem existingItem = savedItems.TryGet(animationEvent.stringParameter);
        if (existingItem != null) {
            float destroyTime = animationEvent.floatParameter;
            // The saved entry is removed from savedItems at once, so its name no longer points at
            // an item that is going back to the pool.
            savedItems.Remove(animationEvent.stringParameter);
            // Fades out over floatParameter seconds and returns the item to the pool after the
            // same delay.
            AlphaComponent.Fade(existingItem.GameObject, 1f, 0f, destroyTime);
            PromiseHelpers.Delay(destroyTime).Done(() => {
                ReturnGameObject(existingItem);
            });
        } else {
            Debug.LogError("Unable to remove an existing item " + animationEvent.stringParameter);
        }
    }

    /// <summary>
    /// Equips an item on the character.
    /// </summary>
    /// <param name="animationEvent">Animation event.</param>
    public void equipandsave(AnimationEvent animationEvent) {
        // Slot comes from the int parameter. The string is "variable-item"; parts beyond the
        // second are ignored.
        string slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
        float floatParameter = animationEvent.floatParameter;

        NpcOutfitter npcOutfitter = gameObject.GetComponent<NpcOutfitter>();
        if (npcOutfitter == null) {
            Debug.LogError("Not peopleview component on gameobject " + gameObject.name);
            return;
        }
        string[] parameters = animationEvent.stringParameter.Split('-');
        if (parameters.Length < 2) {
            return;
        }
        string varName = parameters[0];
        string itemName = parameters[1];
        RuntimePeopleItem newItem = npcOutfitter.ApplyItem(slot, itemName);
        if (newItem == null) {
            return;
        }
        // Saves the outfitter's item without returning any item previously stored under this name.
        // Unlike equipitem, the fade is not gated on GameObjectReady.
        savedItems[varName] = newItem;
        AlphaComponent.Begin(newItem.GameObject, 1f, floatParameter);
    }

    /// <summary>
    /// State shared across events. deattachslot, spawnandsave and equipandsave write entries;
    /// attachslot and removesaved remove them; broadcasttosaved and playanimationsaved only read.
    /// </summary>
    public Dictionary<string, RuntimePeopleItem> savedItems = new Dictionary<string, RuntimePeopleItem>();
    /// <summary>
    /// Format "variable-message". The message goes to the saved item and its children through
    /// BroadcastMessage; a missing name is logged.
    /// </summary>
    public void broadcasttosaved(AnimationEvent animationEvent) {
        string[] parameters = animationEvent.stringParameter.Split('-');
        if (parameters.Length != 2) {
            Debug.LogError("Unable to split string parameter " + animationEvent.stringParameter + " into two parts in broadcasttosaved");
            return;
        }
        string variableName = parameters[0];
        string message = parameters[1];
        RuntimePeopleItem item = savedItems.TryGet(variableName);
        if (item != null) {
            item.GameObject.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
        } else {
            Debug.LogError("Unable to find an existing item: " + variableName);
        }
    }

    /// <summary>
    /// Asks a saved item to play a named animation.
    /// </summary>
    /// <param name="animationEvent">Animation event.</param>
    public void playanimationsaved(AnimationEvent animationEvent) {
        string stringParameter = animationEvent.stringParameter;
        if (TextUtils.IsNullOrEmpty(stringParameter)) {
            return;
        }
        string[] parameters = stringParameter.Split('-');
        if (parameters.Length != 2) {
            return;
        }
        string variableName = parameters[0];
        string animationName = parameters[1];
        RuntimePeopleItem item = savedItems.TryGet(variableName);
        if (item != null) {
            // Sends "playnamedanimation" with the animation name as the argument. A missing saved
            // item is ignored silently.
            item.GameObject.BroadcastMessage("playnamedanimation", animationName, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Useful only for the akua mo'o which has a huge particle system - child of the mo'o game object
    /// We find it and disable it.
    /// </summary>
    /// <param name="animationEvent">Animation event.</param>
    public void spawnitemhidden(AnimationEvent animationEvent) {
        // Format "bone-prefab" with an optional third part giving the fade-in delay in seconds. A
        // comma in that part is turned into a dot, and a failed parse leaves the delay at 0.
        float floatParameter = animationEvent.floatParameter;
        string[] parameters = animationEvent.stringParameter.Split('-');
        if (parameters.Length < 2) {
            return;
        }
        string boneName = parameters[0];
        string prefabName = parameters[1];
        float alpha = 0f;
        if (parameters.Length > 2) {
            float.TryParse(parameters[2].Replace(',', '.'), out alpha);
        }
        Transform boneSlot = TransformExtensionMethods.Search(transform, boneName);
        if (boneSlot == null) {
            Debug.LogError("Unable to find a bone by name " + boneName);
            return;
        }
        RuntimePeopleItem item = GetGameObject(prefabName);
        if (item == null) {
            return;
        }
        item.Load();
        item.GameObject.ChildTo(boneSlot);
        item.GameObject.transform.parent = (null);
        EnableEmission(item.GameObject);
        item.GameObject.SetActive(true);
        // The prop starts invisible. The 0.3 s fade-in is scheduled only if it ends before the
        // prop is returned: with floatParameter 2 and delay 0.5, 0.5 < 1.7, so it fades 0.5–0.8 s.
        // With delay 1.8 it stays invisible until it is pooled.
        AlphaComponent ac = AlphaComponent.Require(item.GameObject);
        ac.Alpha = 0f;
        if (alpha < floatParameter - 0.3f) {
            PromiseHelpers.Delay(alpha).Done(() => {
                if (ac != null) {
                    ac.FadeTo(1f, 0.3f);
                }
            });
        }
        // The return to the pool happens after floatParameter seconds whether or not the fade ran.
        PromiseHelpers.Delay(floatParameter).Done(() => {
            ReturnGameObject(item);
        });
    }

    /// <summary>
    /// Gets the slot transform by int.
    /// </summary>
    /// <returns>The transform by int.</returns>
    /// <param name="slot">Slot.</param>
    public Transform GetTransformByInt(int slot) {
        // Returns null when there is no NpcOutfitter; spawnandsave relies on that null to stop.
        NpcOutfitter outfitter = gameObject.GetComponent<NpcOutfitter>();
        if (outfitter == null) {
            return null;
        }
        return outfitter.GetBoneByPosition(PeopleItemPosition.FromInt(slot));
    }

    protected RuntimePeopleItem GetGameObject(string itemName) {
        // Takes an instance from the shared pool. Callers treat null as a missing prefab and stop.
        return RuntimePeopleItemPool.Mono.Get(itemName);
    }

    protected void ReturnGameObject(RuntimePeopleItem item) {
        // Emission is switched off before Release so pooled particles stop emitting.
        DisableEmission(item.GameObject);
        item.Release();
    }

    /// <summary>
    /// Gets the name of the building this character belongs to.
    /// Character should be a runtime professional, otherwise null is returned.
    /// </summary>
    /// <returns>The building name.</returns>
    public string GetBuildingName() {
        // Returns null unless the character is a RuntimeProfessional, and logs an error only when
        // the NPCHumanoid component is missing.
        NPCHumanoid humanoid = gameObject.GetComponent<NPCHumanoid>();
        if (humanoid == null) {
            Debug.LogError("Humanoid component is null");
            return null;
        }
        Brineria.Game.AI.Runtime.RuntimeNpc runtimeNpc = humanoid.RuntimeNpc;
        if (runtimeNpc == null) {
            return null;
        }
        if (!(runtimeNpc is Brineria.Game.AI.Runtime.RuntimeProfessional)) {
            return null;
        }
        // The name comes from the building held by the BuildingOpeningFlowService singleton, not
        // from data on this NPC.
        return BuildingOpeningFlowService.Mono.buildingEntity.Name;
    }

    /// <summary>
    /// Enables the emission. We need it to avoid particle systems emitting
    /// out of sight. Just bring the asset to the scene and check it out loud!
    /// </summary>
    /// <param name="item">The game object.</param>
    public void EnableEmission(GameObject item) {
        // The true argument also searches inactive children. Only the first particle system found
        // is switched on.
        ParticleSystem particleSystem = item.transform.GetComponentInChildren<ParticleSystem>(true);
        if (particleSystem == null) {
            return;
        }
        particleSystem.enableEmission = true;
    }

    public void DisableEmission(GameObject item) {
        // Guards against a missing item so ReturnGameObject can call this on any pooled item.
        if (item == null) {
            return;
        }
        if (item.transform == null) {
            return;
        }
        ParticleSystem particleSystem = item.transform.GetComponentInChildren<ParticleSystem>(true);
        if (particleSystem == null) {
           return;
        }
        particleSystem.enableEmission = false;
    }

}
