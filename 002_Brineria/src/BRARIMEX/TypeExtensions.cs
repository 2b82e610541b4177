using System;

namespace BRARIMEX
{
	public static class TypeExtensions
	{
		/// <summary>
		/// A value type of the base library: the primitives, decimal, DateTime, TimeSpan, Guid.
		/// </summary>
		public static bool IsSystemValueType(this Type type)
		{
			return type.IsValueType && type.Namespace == "System" && !type.IsGenericType;
		}
	}
}
