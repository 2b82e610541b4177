using System;

/// <summary>
/// Marks a method to be offered as an action in the object's debug view.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ViewMethodAttribute : Attribute
{
}
