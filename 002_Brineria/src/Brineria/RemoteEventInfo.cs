/*
 * Immutable value for one subscription: the subscribing remote component, a numeric event ID and
 * the delegate to call. The static factories fix which delegate shape goes with each
 * RemoteEventID: a GameObject-only action for enable, disable, destroy and parent changes, and a
 * GameObject plus Collider action for the three trigger events.
 */
using System;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// Describes a subscription of a remote component to a remote event.
	/// </summary>
	public struct RemoteEventInfo
	{
		/// <summary>
		/// Event to subscribe to.
		/// </summary>
		public readonly int eventID;
		/// <summary>
		/// Delegate for the event.
		/// </summary>
		public readonly object action;
		/// <summary>
		/// Subscriber instance.
		/// </summary>
		public readonly IRemoteComponent component;
		
		/// <summary>
		/// Takes a raw int, so any value is stored with no check against RemoteEventID.
		/// </summary>
		public RemoteEventInfo(IRemoteComponent component, int eventID, object action)
		{
			this.component = component;
			this.eventID = eventID;
			this.action = action;
		}

		public RemoteEventInfo(IRemoteComponent component, RemoteEventID eventID, object action)
		{
			this.component = component;
			// The enum is cast to int so both constructors store the ID the same way.
			this.eventID = (int)eventID;
			this.action = action;
		}

		/// <summary>
		/// Typed delegates are stored as object, so whoever reads action must cast it back to the
		/// shape its eventID implies.
		/// </summary>
		public static RemoteEventInfo Enable(IRemoteComponent component, Action<GameObject> action)
		{ return new RemoteEventInfo(component, RemoteEventID.GAMEOBJECT_ENABLE, action); }

		public static RemoteEventInfo Disable(IRemoteComponent component, Action<GameObject> action)
		{ return new RemoteEventInfo(component, RemoteEventID.GAMEOBJECT_DISABLE, action); }

		public static RemoteEventInfo Destroy(IRemoteComponent component, Action<GameObject> action)
		{ return new RemoteEventInfo(component, RemoteEventID.GAMEOBJECT_DESTROY, action); }

		public static RemoteEventInfo ParentChanged(IRemoteComponent component, Action<GameObject> action)
		{ return new RemoteEventInfo(component, RemoteEventID.TRANSFORM_PARENT_CHANGED, action); }

		/// <summary>
		/// Trigger factories store a two-argument action, unlike the four single-argument factories
		/// above.
		/// </summary>
		public static RemoteEventInfo TriggerEnter(IRemoteComponent component, Action<GameObject, Collider> action)
		{ return new RemoteEventInfo(component, RemoteEventID.PHYSICS_TRIGGER_ENTER, action); }

		public static RemoteEventInfo TriggerStay(IRemoteComponent component, Action<GameObject, Collider> action)
		{ return new RemoteEventInfo(component, RemoteEventID.PHYSICS_TRIGGER_STAY, action); }

		public static RemoteEventInfo TriggerExit(IRemoteComponent component, Action<GameObject, Collider> action)
		{ return new RemoteEventInfo(component, RemoteEventID.PHYSICS_TRIGGER_EXIT, action); }
	}
}
