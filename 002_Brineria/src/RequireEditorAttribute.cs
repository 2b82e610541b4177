using System;

/// <summary>
/// Names the type whose editor a component needs.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class RequireEditorAttribute : Attribute
{
	public readonly Type type;

	public RequireEditorAttribute(Type type)
	{
		this.type = type;
	}
}
