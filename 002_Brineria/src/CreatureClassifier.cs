/*
 * Serializable creature tag; for outfit textures two tags match on gender and type alone.
 */
using UnityEngine;

[System.Serializable]
public class CreatureClassifier
{
    public NpcGender gender;
    public CreatureType creatureType;
    public CreatureSubtype creatureSubtype;
    public int identifierID;

    public static bool OutfitTextureComparing(CreatureClassifier first, CreatureClassifier second)
    {
        // Subtype and identifierID are ignored; both arguments must be non-null.
        return first.gender == second.gender && first.creatureType == second.creatureType;
    }
}
