/*
 * Marker PropertyAttribute with no settings, so a property drawer can recognise tagged fields.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute
{
    public EnumFlagsAttribute()
    {
    }
}
