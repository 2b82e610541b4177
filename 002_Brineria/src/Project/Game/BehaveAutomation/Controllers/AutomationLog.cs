/*
 * Persists the cycle counter that AutomationController reads, increments and writes back on each
 * launch.
 */
using Brineria;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using UnityEngine;

namespace Project.Game.BehaveAutomation.Controllers
{
	public class AutomationLog : ISerializeable, IDeserializable
	{
		public int lastAutomationRun;

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			// The key is automationCycle, not the field name, and both methods must use the same
			// key.
			PackUtils.Ref(info, (PackKey)"automationCycle", ref lastAutomationRun);
		}

		public void Serialize(IPackWriteOnly info, ISerializationContext context)
		{
			info[(PackKey)"automationCycle"] = lastAutomationRun;
		}
	}
}
