/*
 * Keeps one lazily created FocusService whose UI property exposes a UIScope named "UI", along with
 * fixed string keys. UIFocusReason stores a UI focus event type and Unity event data in its own
 * indexer, under the FOCUS_EVENT_ID and POINTER_EVENT_DATA keys.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using Object = UnityEngine.Object;
using Application = UnityEngine.Application;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using BRARIMEX.Utility;

namespace Brineria
{
    public class FocusService
    {
        private static FocusService _mono;
        public static readonly String ConstructionKey = "Construction";
        public static readonly String ContextWindowKey = "ContextWindow";
        public static readonly String NpcKey = "NPC";

        public static FocusService Mono
        { 
            // The instance is created on the first read of Mono and reused for every later read.
            get { return _mono ?? (_mono = new FocusService()); }
        }

        #region UIScope
        protected UIScope ui = new UIScope();
        public UIScope UI
        {
            get { return ui; }
        }
        #endregion
    }

    public class UIScope : FocusScope
    {
        public UIScope()
            : base("UI")
        {
        }

        public UIScope(String name)
            : base(name)
        {
        }
    }

    public class UIFocusReason : FocusReason
    {
        public UIFocusReason()
        {
        }

        public static readonly String FOCUS_EVENT_ID = "FOCUS_EVENT_ID";
        public static readonly String POINTER_EVENT_DATA = "POINTER_EVENT_DATA";

        public UIFocusEventType FocusEventID
        {
            // UIFocusEventType.None is passed as the fallback for when nothing usable is stored
            // under the key.
            get { return this.GetEnum<UIFocusEventType>(FOCUS_EVENT_ID, UIFocusEventType.None); }
            set { this[FOCUS_EVENT_ID] = value; }
        }

        public UnityEngine.EventSystems.BaseEventData EventData
        {
            // The "as" cast gives null when the stored value is missing or is not a BaseEventData.
            get { return this[POINTER_EVENT_DATA] as  UnityEngine.EventSystems.BaseEventData; }
            set { this[POINTER_EVENT_DATA] = value; }
        }
    }
}
