/*
 * A meta record is an ID plus one property name and value. The extensions find the first record in
 * a list that matches by ID, by property name or by value. Each search scans from the front, skips
 * null items, and returns null when the list is null or nothing matches.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;

public class MetaEntity
{
    public int ID;
    public string property;
    public string value;

    public MetaEntity()
    {

    }

    /// <summary>
    /// For example, ID 3, property "speed" and value "10" give "Meta ID:3 speed=10".
    /// </summary>
    public override string ToString()
    {
        return string.Format("Meta ID:{0} {1}={2}", ID, property, value);
    }
}

public static class MetaEntityExtensions
{
    /// <summary>
    /// Returns the first match, so when IDs are duplicated, later records with the same ID are
    /// never returned.
    /// </summary>
    public static MetaEntity GetById(this IList<MetaEntity> entities, int id)
    {
        if (entities == null)
            return null;

        for (int i = 0, imax = entities.Count; i < imax; i++)
        {
            MetaEntity entity = entities[i];

            if (entity == null)
                continue;

            if (entity.ID != id)
                continue;

            return entity;
        }

        return null;
    }

    /// <summary>
    /// The comparison type decides matching. With OrdinalIgnoreCase, "Speed" matches a record whose
    /// property is "speed"; with Ordinal it does not.
    /// </summary>
    public static MetaEntity GetByName(this IList<MetaEntity> entities, string propertyName, StringComparison comporationType)
    {
        if (entities == null)
            return null;

        for (int i = 0, imax = entities.Count; i < imax; i++)
        {
            MetaEntity entity = entities[i];

            if (entity == null)
                continue;

            if (!string.Equals(entity.property, propertyName, comporationType))
                continue;

            return entity;
        }

        return null;
    }
    /// <summary>
    /// Matches on the value field instead of the property name, with the same first-match and null
    /// rules as GetByName.
    /// </summary>
    public static MetaEntity GetByValue(this IList<MetaEntity> entities, string value, StringComparison comporationType)
    {
        if (entities == null)
            return null;

        for (int i = 0, imax = entities.Count; i < imax; i++)
        {
            MetaEntity entity = entities[i];

            if (entity == null)
                continue;

            if (!string.Equals(entity.value, value, comporationType))
                continue;

            return entity;
        }

        return null;
    }
}
