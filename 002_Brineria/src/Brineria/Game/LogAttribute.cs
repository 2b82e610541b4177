using System;

namespace Brineria.Game
{
	/// <summary>
	/// Marks whether a class's own logging is wanted; enabled = false marks it as silent.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class LogAttribute : Attribute
	{
		public bool enabled = true;
	}
}
