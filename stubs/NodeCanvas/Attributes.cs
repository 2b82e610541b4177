// Stand-in for NodeCanvas / ParadoxNotion (graph and task framework), plain.
using System;

namespace ParadoxNotion.Design
{
	[AttributeUsage(AttributeTargets.All)]
	public class SpoofAOTAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CategoryAttribute : Attribute
	{
		public readonly string category;

		public CategoryAttribute(string category)
		{
			this.category = category;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class NameAttribute : Attribute
	{
		public readonly string name;

		public NameAttribute(string name)
		{
			this.name = name;
		}
	}
}
