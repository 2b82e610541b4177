using System;

namespace Brineria.Game.Xml
{
	/// <summary>
	/// Names the XML element a class stands for and the converter that reads it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class LinkerSupportAttribute : Attribute
	{
		public LinkerSupportAttribute(string name, LinkerSupportBaseType baseType, Type converter)
		{
			Name = name;
			BaseType = baseType;
			Converter = converter;
		}

		public string Name { get; private set; }

		public LinkerSupportBaseType BaseType { get; private set; }

		public Type Converter { get; private set; }
	}
}
