using System;

namespace Brineria
{
	/// <summary>
	/// Resource path of the prefab that holds a component.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ComponentPathAttribute : Attribute
	{
		public readonly string path;

		public ComponentPathAttribute(string path)
		{
			this.path = path;
		}
	}
}
