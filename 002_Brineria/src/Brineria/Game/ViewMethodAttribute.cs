using System;

namespace Brineria.Game
{
	/// <summary>
	/// Marks a method the debug inspectors may call.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ViewMethodAttribute : Attribute
	{
	}
}
