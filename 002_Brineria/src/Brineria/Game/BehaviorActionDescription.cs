/*
 * Base for the descriptions of what an NPC is doing. Each subclass names its NpcBehaviorState and
 * target, and overrides the no-op hooks Initialize, Tick, Deinitialize, ProcessEvent and the focus
 * pair as needed.
 */
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
	using System;

    [Serializable]
	public abstract class BehaviorActionDescription
	{
		public GroupBehavior groupBehavior;

		[ViewField]
		public abstract NpcBehaviorState State { get; }
		public abstract object ActionTarget { get; }

		[HideInInspector]
		public override string ToString()
		{
			// Only the nullness of the target is shown, e.g. "Action Flow Target AUTO" for any
			// non-null target.
			return "Action " + State + " Target " + (ActionTarget == null ? "NULL" : "AUTO" );
		}

		public virtual void Tick()
		{
		}

		public virtual void Initialize()
		{
		}

		public virtual void Deinitialize()
		{
		}

		public virtual void ProcessEvent(String eventID, object setting){}

		public virtual bool FocusOverriden() { return false; }

		public virtual void ProcessFocus() {}

        public virtual bool AutomationAvailable()
        {
            return false;
        }
	}
}
