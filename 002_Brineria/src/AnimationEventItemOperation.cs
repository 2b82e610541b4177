using UnityEngine;
using System;
using System.Linq;
using Brineria.Game.AI;
using BRARIMEX;

/// <summary>
/// Animation event item operation.
/// A class that contains data to process a character outfit behavior.
/// Will be useful one day.
/// </summary>
[Serializable]
public class AnimationEventItemOperation {
    /// <summary>
    /// The operation type.
    /// </summary>
    public OperationType operation;
    /// <summary>
    /// The slot.
    /// </summary>
    public string slot;
    /// <summary>
    /// The name of the variable that contains the item.
    /// </summary>
    public string varName;
    /// <summary>
    /// The name of the item
    /// </summary>
    public string itemName;
    /// <summary>
    /// The action you need to perform. It is required if you need to check a building (when you have farmergear+growing and farmergear but not firmergear+fishing
    /// </summary>
    public string action;
    /// <summary>
    /// Destroys item in some seconds
    /// </summary>
    public float destroyIn;
    /// <summary>
    /// This is the fade duration in seconds, taken from the event's float parameter for most
    /// operations.
    /// </summary>
    public float alphaTime;
	/// <summary>
	/// Converts an animation event into AnimationEventItemOperation instance.
	/// These animation events are processed by FlowAnimationEvents class.
	/// </summary>
	/// <returns>Animation event item operation</returns>
	/// <param name="animationEvent">Animation event you want to convert.</param>
    public static AnimationEventItemOperation FromEvent(AnimationEvent animationEvent) {
        AnimationEventItemOperation item = new AnimationEventItemOperation();
        // The names in the cases must match the FlowAnimationEvents method names exactly. Any
        // other function name returns an item with operation None.
        switch (animationEvent.functionName) {
        case "equipitem":
        // Both names produce the same record, just as their handlers behave the same.
        case "equipitemtype": {
                item.operation = OperationType.Equip;
                string stringParameter = animationEvent.stringParameter;
                string[] parameters = stringParameter.Split('-');
                if (parameters.Length != 2) {
                    // A parameter that does not split into exactly two parts gives null rather
                    // than a partial record, so callers must check for null.
                    return null;
                }
                string slot = parameters[0];
                item.alphaTime = animationEvent.floatParameter;
                item.itemName = parameters[1];
                item.slot = slot;
            }
            break;
        case "unequipitem": {
                item.operation = OperationType.Unequip;
                string slot = animationEvent.stringParameter;
                item.slot = slot;
                item.alphaTime = animationEvent.floatParameter;
            }
            break;
        case "unequipslot":
            item.operation = OperationType.Unequip;
            item.slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
            item.alphaTime = animationEvent.floatParameter;
            break;
        case "equipslot":
            item.operation = OperationType.EquipDefaultItem;
            item.slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
            item.alphaTime = animationEvent.floatParameter;
            break;
        case "deattachslot":
            item.operation = OperationType.DeattachAndSave;
            item.slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
            item.varName = animationEvent.stringParameter;
            break;
        case "attachslot":
            item.operation = OperationType.AttachSaved;
            item.slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
            item.varName = animationEvent.stringParameter;
            break;
        case "attachanddestroy":
            item.operation = OperationType.AttachAndDestroy;
            item.slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
            item.itemName = animationEvent.stringParameter;
            item.destroyIn = animationEvent.floatParameter;
            break;
        case "equipslotcustom":
            item.operation = OperationType.EquipSlotCustom;
            item.slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
            item.alphaTime = animationEvent.floatParameter;
            item.action = animationEvent.stringParameter;
            break;
        case "spawnitem": {
                // spawnitem maps to AttachAndDestroy, and here slot holds a bone name rather than
                // a slot position.
                item.operation = OperationType.AttachAndDestroy;
                item.destroyIn = animationEvent.floatParameter;
                string stringParameter = animationEvent.stringParameter;
                string[] parameters = stringParameter.Split('-');
                if (parameters.Length != 2) {
                    return null;
                }
                string slot = parameters[0];
                item.itemName = parameters[1];
                item.slot = slot;
            }
            break;
        case "spawnandsave": {
                item.operation = OperationType.SpawnAndSave;
                item.slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
                item.alphaTime = animationEvent.floatParameter;
                string stringParameter = animationEvent.stringParameter;
                string[] parameters = stringParameter.Split('-');
                if (parameters.Length != 2) {
                    return null;
                }
				// The order is variable then prefab, matching spawnandsave.
				item.itemName = parameters[1];
				item.varName = parameters[0];
            }
            break;
        case "removesaved":
            item.operation = OperationType.RemoveSaved;
            item.varName = animationEvent.stringParameter;
            item.alphaTime = animationEvent.floatParameter;
            break;
        case "equipandsave": {
                item.operation = OperationType.EquipAndSave;
    			item.slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
                item.alphaTime = animationEvent.floatParameter;
                string stringParameter = animationEvent.stringParameter;
                string[] parameters = stringParameter.Split('-');
                if (parameters.Length != 2) {
                    return null;
                }
                item.varName = parameters[0];
                item.itemName = parameters[1];
            }
            break;
        case "spawnitemhidden":
            item.operation = OperationType.SpawnItemHidden;
            string stringParam = animationEvent.stringParameter;
            string[] pars = stringParam.Split('-');
            item.slot = PeopleItemPosition.FromInt(animationEvent.intParameter);
            // The fade length is fixed at 0.3 s to match the hard-coded FadeTo in spawnitemhidden.
            item.alphaTime = 0.3f;
            item.destroyIn = animationEvent.floatParameter;
            // destroyIn is raised to at least the fade length. For example, 0.1 becomes 0.3.
            if(item.alphaTime> item.destroyIn) {
                item.destroyIn = item.alphaTime;
            }
            if (pars.Length < 2) {
                return null;
            }
            // The item name is taken from the second part, which holds the prefab. In
            // spawnitemhidden the first part is the bone name.
            item.itemName = pars[1];
            break;
        }
        return item;
    }
}

/// <summary>
/// Operation type.
/// Represents what should we do with this character.
/// Swap an activity clothes (fisher) to farmer gear if this character got from fishing activity into a farming one.
/// Might be useful in future as well.
/// </summary>
public enum OperationType {
    /// <summary>
    /// Values are serialized by their position, so new entries go at the end to keep existing
    /// records valid.
    /// </summary>
    None,
    Equip,
    Unequip,
    EquipDefaultItem,
    DeattachAndSave,
    AttachSaved,
    AttachAndDestroy,
    EquipSlotCustom,
    SpawnAndSave,
    RemoveSaved,
    EquipAndSave,
    SpawnItemHidden
}
