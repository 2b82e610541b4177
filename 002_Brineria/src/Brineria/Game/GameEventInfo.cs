/*
 * Bundles the object an input event targets, its receiver category and the optional UI listener
 * that raised it, for checks such as GameEventVerify.
 */
using Brineria.UI.uGUI;

namespace Brineria.Game 
{
    public struct GameEventInfo
    {
        public object receiver;
        public GameEventReceiver receiverType;
        public uGUIEventListener source;

        public GameEventInfo(object receiver, GameEventReceiver receiverType = GameEventReceiver.Unknown, uGUIEventListener source = null)
        {
            this.receiver = receiver;
            this.receiverType = receiverType;
            this.source = source;
        }
    }
}
