using System;

namespace Brineria.Editor.PrefabGenerator
{
	/// <summary>
	/// Names the prefab (resources path) a view component belongs to.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ComponentPathAttribute : Attribute
	{
		public ComponentPathAttribute(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }
	}
}
