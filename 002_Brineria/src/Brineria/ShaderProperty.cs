/*
 * Pairs a shader property name with its Shader.PropertyToID value, computed once. A string
 * converts to this struct implicitly, and the struct converts to its int ID implicitly.
 */
using UnityEngine;

namespace Brineria
{
	public struct ShaderProperty
	{
		public readonly int ID;
		public readonly string name;

		private ShaderProperty(string propertyName)
		{
			this.name = propertyName;
			this.ID = Shader.PropertyToID(propertyName);
		}

		public static implicit operator int(ShaderProperty value)
		{
			return value.ID;
		}

		public static implicit operator ShaderProperty(string propertyName)
		{
			return new ShaderProperty(propertyName);
		}
	}
	
}
