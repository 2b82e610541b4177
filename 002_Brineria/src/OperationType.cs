/// <summary>
/// Kinds of equip, attach, spawn and destroy operations an outfit or slot can apply.
/// </summary>
public enum OperationType
{
    None,
    Equip,
    Unequip,
    Destroy,
    EquipDefaultItem,
    DeattachAndSave,
    AttachSaved,
    AttachAndDestroy,
    EquipSlotCustom,
    SpawnItem,
    SpawnAndSave,
    RemoveSaved,
    EquipAndSave,
    SpawnItemHidden
}
