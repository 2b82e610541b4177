/*
 * Pairs one subscription's info and receiver with the container it goes to, so the subscription
 * can later be made, undone or released as a single value.
 */
using System;

namespace Brineria.MVCS
{
	public struct EventActionRef : IDisposable
	{
		public EventSubscribeInfo info;
		public EventSubscriber receiver;
		public IEventContainer dispatcher;

		public object Receiver { get { return receiver.instance; } }

		public bool IsEmpty() { return receiver.instance == null; }
		public bool HasReceiver() { return receiver.instance != null; }

		/// <summary>
		/// Picks the Submit overload from the receiver's recorded type; each as cast yields null
		/// when the instance does not match that type. Returns false only for an empty receiver.
		/// </summary>
		public bool Subscribe()
		{
			switch (receiver.type)
			{
				case EventSubscriberType.Empty: return false;
				case EventSubscriberType.Action: dispatcher.Submit(info, receiver.instance as Action); break;
				case EventSubscriberType.EventAction: dispatcher.Submit(info, receiver.instance as Action<IEvent>); break;
				case EventSubscriberType.Command: dispatcher.Submit(info, receiver.instance as ICommand); break;
				case EventSubscriberType.EventCommand: dispatcher.Submit(info, receiver.instance as IEventCommand); break;
				default: throw new ArgumentOutOfRangeException("Unknown type of receiver: " + receiver.instance);
			}
			return true;
		}

		public bool Unsubscribe()
		{
			return dispatcher != null && receiver.instance != null && dispatcher.Remove(info.eventID, receiver.instance);
		}

		/// <summary>
		/// Changes this copy and returns it for chaining; call it before Subscribe, because the
		/// priority is read only then.
		/// </summary>
		public EventActionRef Priority(int priority)
		{
			info.priority = priority;
			return this;
		}

		/// <summary>
		/// Unsubscribes, then resets every field, so a second Dispose finds no dispatcher and does
		/// nothing.
		/// </summary>
		public void Dispose()
		{
			Unsubscribe();
			dispatcher = null;
			info = new EventSubscribeInfo();
			receiver = new EventSubscriber();
		}
	}
}
