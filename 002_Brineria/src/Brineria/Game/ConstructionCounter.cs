/*
 * Counts construction actions by a key made of an action id and an optional object id, keeping a
 * total per action alongside each per-object count.
 */
using Brineria.Collections;
using BRARIMEX;

namespace Brineria.Game
{
	public class ConstructionCounter : CounterByKey<ConstructionCounter.Key>
	{
		public static readonly string SERVE_CUSTOMER = "SERVE_CUSTOMER";
		public static readonly string CUSTOMER_ANIMATION = "CUSTOMER_ANIMATION";
		public static readonly string LAUNCH_CONTRACT = "LAUNCH_CONTRACT";
		
		
		public struct Key
		{
			public string actionID;
			public string objectID;

			public Key(string actionID, string objectID)
			{
				this.actionID = actionID;
				this.objectID = objectID;
			}

			public bool NoSecondaryKey => TextUtils.IsNullOrEmpty(objectID);

			public override string ToString()
			{
				string str = actionID;
				if (!string.IsNullOrEmpty(objectID))
				{
					str += $" with objectID '{objectID}'";
				}

				return str;
			}
		}

		public static Key ServeCustomer(string objectID = null)
		{
			return new Key(SERVE_CUSTOMER, objectID);
		}

		public static Key LaunchContract(string objectID = null)
		{
			return new Key(LAUNCH_CONTRACT, objectID);
		}

		/// <summary>
		/// When the key names an object and the base update succeeds, the same delta is also
		/// applied to the action's key without an object id. Example: ServeCustomer("a") with +1
		/// raises both that key and the plain SERVE_CUSTOMER key.
		/// </summary>
		public override bool Modify(Key key, int deltaValue)
		{
			if (!base.Modify(key, deltaValue))
			{
				return false;
			}

			if (!string.IsNullOrEmpty(key.objectID))
			{
				key.objectID = null;
				
				base.Modify(key, deltaValue);
				
				return true;
			}

			return true;
		}
	}
}
