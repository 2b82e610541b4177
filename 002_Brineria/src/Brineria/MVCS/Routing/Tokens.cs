/*
 * Defines the reserved route keys under which an event and its data travel inside route values.
 * Extension methods wrap them in a PackValue on write and unwrap them on read. Every method
 * accepts a null values collection: getters then return null and the others do nothing.
 */
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
    public static class Tokens
    {
        public static readonly RouteKey Event = "#event";
        public static readonly RouteKey EventData = "#event.data";

        public static IEvent GetEvent(this IRouteValues values)
        {
            if (values == null) return null;
            PackValue pv;
            if(!values.TryGet(Event, out pv))
                return null;
            // Returns null when the stored object is not an IEvent.
            return pv.AsObject() as IEvent;
        }

        public static void SetEvent(this IRouteValues values, IEvent e)
        {
            if (values == null) return;
            values[Event] = PackValue.Object(e);
        }

        public static object GetEventData(this IRouteValues values)
        {
            if (values == null) return null;
            PackValue pv;
            if (!values.TryGet(EventData, out pv))
                return null;
            return pv.AsObject() ;
        }

        public static void SetEventData(this IRouteValues values, object eventData)
        {
            if (values == null) return;
            values[EventData] = PackValue.Object(eventData);
        }

        public static  void PreventSystemTokens(this IRouteValues values)
        {
            if (values == null) return;
            // Strips both reserved keys from the values.
            values.Remove(Event);
            values.Remove(EventData);
        }



    }
}
