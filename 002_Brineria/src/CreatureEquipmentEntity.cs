/*
 * Serializable creature equipment: a list of items, each naming an attach point and an item ID.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CreatureEquipmentEntity
{
    public List<CreatureEquipmentItemEntity> items = new List<CreatureEquipmentItemEntity>();
}

[System.Serializable]
public class CreatureEquipmentItemEntity
{
    public string attachName;
    public int itemID;
}
