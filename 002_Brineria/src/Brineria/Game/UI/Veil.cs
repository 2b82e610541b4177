using System;

namespace Brineria.Game.UI
{
	public static class Veil
	{
		/// <summary>
		/// Names the enum whose values select the states of a state collection field.
		/// </summary>
		[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
		public class SelectStateAttribute : Attribute
		{
			public readonly Type stateType;

			public SelectStateAttribute(Type stateType)
			{
				this.stateType = stateType;
			}
		}
	}
}
