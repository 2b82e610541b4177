/*
 * Unity component that builds and starts an ExampleContext in Start. Each frame it checks a set of
 * inspector flags, and for each one it sets back to false it fires one event. Each flag tests a
 * different form of emitting: by name, by type, with an object payload, with a value-type payload,
 * and with a self-executing payload. The flags checked false by the inspector are left alone.
 */
using UnityEngine;
using Brineria.MVCS;
using BRARIMEX;

namespace Brineria.MVCS.Examples {

    public class ExampleContextScript : MonoBehaviour {

        public bool fireEventWithName;
        public bool fireEventWithType;
        public bool fireEventWithTypeData;
        public bool fireValueTypeEvent;
        public bool fireValueTypeEventWithData;
        public bool fireValueTypeEventWithDataName;
        public bool fireSelfExecuteableEvent;

        protected ExampleContext context;

        private void Start() {
            context = new ExampleContext();
            context.Start();
        }

        private void Update() {
            // Property.Set writes false into the flag, and the event fires when that call returns
            // true.
            if (Property.Set(ref fireEventWithName               , false)) context.Emit(ExampleContext.EventByName);
            if (Property.Set(ref fireEventWithType               , false)) context.Emit(ExampleContext.EventByType);
            // Sends the context object itself as the event payload.
            if (Property.Set(ref fireEventWithTypeData           , false)) context.EmitObject(context);
            if (Property.Set(ref fireValueTypeEvent              , false)) context.Emit<ValueTypeEvent>();
            if (Property.Set(ref fireValueTypeEventWithData      , false)) context.Emit(ValueTypeEvent.Create());
            // Sends a value-type payload under the named event instead of its type.
            if (Property.Set(ref fireValueTypeEventWithDataName  , false)) context.Emit(ValueTypeEvent.Create(), ExampleContext.EventByName);
            if (Property.Set(ref fireSelfExecuteableEvent        , false)) context.EmitObject(new SelfExecutableEvent());
        }

        /// <summary>
        /// Each component falls in the range 0 to 10.
        /// </summary>
        static Vector3 RandomVector() { return new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) * 10; }
    }
}
