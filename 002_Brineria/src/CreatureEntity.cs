/*
 * Creature data record whose ID is its uniqueID; it converts implicitly to a creature GameEntity,
 * with a null entity giving id 0.
 */
using Brineria.Game;
using UnityEngine;

public class CreatureEntity : IHaveID
{
    public string name;
    public int uniqueID;

    public int outfitEntityID;
    public bool randomizable;

    public CreatureClassifier creatureClassifier;
    public string spawnName;
    public int ID => uniqueID;

    public static implicit operator GameEntity(CreatureEntity entity)
    {
        return GameEntity.Creature(entity != null ? entity.ID : 0);
    }
}
