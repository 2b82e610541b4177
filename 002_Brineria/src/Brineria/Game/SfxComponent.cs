/*
 * Sound effect requests travel as SfxEvent values emitted on one shared event template. A
 * component emits its configured events when it is enabled or disabled, and extension methods
 * adjust a copy's action or source. A route transform builds an event from a route's virtual path
 * and values, then emits it the same way.
 */
using Brineria.Game;
using Brineria.MVCS;
using System;
using System.Collections.Generic;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
    public class SfxComponent : MonoBehaviour
    {
        public SfxEvent onEnable;
        public SfxEvent onDisable;

        protected void OnEnable()
        {
            Emit(ref onEnable);
        }

        protected void OnDisable()
        {
            Emit(ref onDisable);
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it defaults to
        /// playing on enable and stopping on disable.
        /// </summary>
        protected void Reset()
        {
            onEnable = new SfxEvent { action = SfxEventAction.Play };
            onDisable = new SfxEvent { action = SfxEventAction.Stop };
        }

        /// <summary>
        /// Takes the event by reference so the source filled in below is stored back into the field
        /// and reused on later calls.
        /// </summary>
        private void Emit(ref SfxEvent sfx)
        {
            // An event without a name is never emitted, so leaving the name empty turns that hook
            // off.
            if (string.IsNullOrEmpty(sfx.name)) { return; }

            if (sfx.source == null) { sfx.source = gameObject; }

            SfxEvent.ANY.Emit(sfx);
        }
    }

    [Serializable]
    public struct SfxEvent
    {
        public string name;
        public object param;
        public SfxEventAction action;
        public GameObject source;

        private static readonly IEventScope scope = EventScopeFactory.OfType(typeof(SfxEvent), null);

        /// <summary>
        /// The single template is required with a null name, so every sound effect shares it
        /// whatever its action.
        /// </summary>
        public static readonly EventTemplate<SfxEvent> ANY = (EventTemplate<SfxEvent>)scope.Require(null);
    }

    public class SfxEventComponent : MonoBehaviour
    {
        public SfxEvent sfxEvent;
    }

    public static class SfxEvents
    {
        public static readonly HashSet<string> EventNames = new HashSet<string>(TextComparer.Default);

        /// <summary>
        /// Each extension receives a copy of the struct and returns the changed copy, so callers
        /// must use the result; the value they passed in is untouched.
        /// </summary>
        public static SfxEvent Play(this SfxEvent e, bool play = true)
        {
            e.action = play ? SfxEventAction.Play : SfxEventAction.Stop;
            return e;
        }

        public static SfxEvent Stop(this SfxEvent e)
        {
            e.action = SfxEventAction.Stop;
            return e;
        }

        public static SfxEvent Fade(this SfxEvent e, bool direction)
        {
            e.action = direction ? SfxEventAction.FadeIn : SfxEventAction.FadeOut;
            return e;
        }

        public static SfxEvent FadeIn(this SfxEvent e)
        {
            e.action = SfxEventAction.FadeIn;
            return e;
        }

        public static SfxEvent FadeOut(this SfxEvent e)
        {
            e.action = SfxEventAction.FadeOut;
            return e;
        }

        public static SfxEvent OnGameObject(this SfxEvent e, GameObject value)
        {
            e.source = value;
            return e;
        }
    }

    public class SfxRouteTransform : Brineria.MVCS.Routing.DefaultRouteTransform
    {
        private static readonly MVCS.RouteKey is3DKey = "3D";
        private static readonly MVCS.RouteKey paramKey = "param";
        private static readonly MVCS.RouteKey actionKey = "action";
        private static readonly MVCS.RouteKey sourceKey = "game_object";

        protected override void ProcessValues(MVCS.Routing.IRouteContext context, MVCS.Routing.Template.RouteTemplate template, MVCS.Routing.IRouteValues values)
        {
            using (var path = template.GetVirtualPath(context))
            {
                if (path == null) { return; }

                SfxEvent sfx = new SfxEvent
                {
                    name = path.Url
                };

                // AsEnum falls back to Play, so the event plays unless the route supplies another
                // action.
                values.Get(actionKey, out BRARIMEX.Runtime.Serialization.PackValue action);
                sfx.action = action.AsEnum(SfxEventAction.Play);

                // A source object is taken only when the 3D flag is present and true; otherwise
                // the event carries no source.
                if (values.Get(is3DKey, out BRARIMEX.Runtime.Serialization.PackValue is3D) && is3D.AsBool(false))
                {
                    values.Get(sourceKey, out BRARIMEX.Runtime.Serialization.PackValue source);
                    sfx.source = source.AsObject() as GameObject;
                }

                values.Get(paramKey, out BRARIMEX.Runtime.Serialization.PackValue param);
                sfx.param = param.AsObject();

                SfxEvent.ANY.Emit(sfx);
            }
        }
    }
}
