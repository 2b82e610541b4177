using System;

/// <summary>
/// Names the editor a component needs in the editor.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class RequireEditorAttribute : Attribute
{
	public RequireEditorAttribute(Type editorType)
	{
		EditorType = editorType;
	}

	public Type EditorType { get; private set; }
}
