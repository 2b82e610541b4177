/*
 * Stores subscriptions per event: Submit registers one of four callback kinds with its subscribe
 * info, while Remove and Clear drop one callback, one event's callbacks, or all of them.
 */
using System;

namespace Brineria.MVCS
{
	public interface IEventContainer
    {
        void Submit(EventSubscribeInfo info, Action action);
        void Submit(EventSubscribeInfo info, Action<IEvent> action);

        void Submit(EventSubscribeInfo info, ICommand action);
        void Submit(EventSubscribeInfo info, IEventCommand action);

        bool Remove(EventID eventID, object callback);
        void Clear(EventID eventID);
		void Clear();
    }
}
