/*
 * An asset-based strategy whose unit timeout, 5 seconds by default, is serialized and editable in
 * the Inspector.
 */
using UnityEngine;


namespace Brineria.Automation
{
	public class ScriptableStrategy : ScriptableObject, IAutomationStrategy
	{
		[SerializeField]
		protected float unitTimeout = 5;


		#region IAutomationStrategy Members

		public float UnitTimeout
		{
			get { return unitTimeout; }
			set { unitTimeout = value; }
		}

		#endregion
	}
}
