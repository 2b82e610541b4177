using System;

/// <summary>
/// Marks a field or property to be shown in the debug inspectors.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ViewFieldAttribute : Attribute
{
}
