using System;

namespace Brineria.Game.Controllers.Focuses_Controllers
{
	/// <summary>
	/// Names the enum whose values key the child states of a state container field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ChildContainerStateAttribute : Attribute
	{
		public readonly Type stateType;

		public ChildContainerStateAttribute(Type stateType)
		{
			this.stateType = stateType;
		}
	}
}
