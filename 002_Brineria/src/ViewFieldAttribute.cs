using System;

/// <summary>
/// Marks a field or property to be shown in the object's debug view.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ViewFieldAttribute : Attribute
{
}
