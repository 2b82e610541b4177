/*
 * Forwards each event it receives to every listener in receivers, which runs its Trace actions and
 * its actions for that event id with this transceiver as the argument.
 */
using System.Collections.Generic;

using UnityEngine.EventSystems;

using BRARIMEX.Extensions;

namespace Brineria.UI.uGUI
{
    public class uGUIEventTransceiver : uGUIEventListener
    {
        public List<uGUIEventListener> receivers;

        protected override void OnNotifyEvent(EventTriggerType eventID, BaseEventData eventData)
        {
            base.OnNotifyEvent(eventID, eventData);

            if (receivers.IsNullOrEmpty())
            {
                return;
            }

            receivers.ForEach(x => Translate(this, x));
        }
    }
}
