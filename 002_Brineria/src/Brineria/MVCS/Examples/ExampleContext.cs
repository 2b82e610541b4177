/*
 * Sample context that registers event handlers and commands while it initializes, showing
 * subscriptions keyed by a name string, by a type, and by a generic event type with or without a
 * name.
 */
using System;
using UnityEngine;
using BRARIMEX.ServiceLocation.Syntax;

namespace Brineria.MVCS.Examples
{
	public class ExampleContext: Context
	{
		/// <summary>
		/// Create an event with implicit converter from string value.
		/// </summary>
		public static readonly EventID EventByName = "TEXT_NAME_EVENT";

		/// <summary>
		/// Create an event with implicit converter from type value.
		/// </summary>
		public static readonly EventID EventByType = typeof(ExampleContext);
    
		protected override void OnInitialize ()
		{
			base.OnInitialize ();

			this.Subscribe (EventByName).To (delegate () {
				// The explicit cast turns the identifier back into its text for the log.
				Debug.Log ("Anonymous Action to Event by Name: " + (string)EventByName);
			});

			this.Subscribe (EventByName).To (delegate(IEvent evt) {
				Debug.Log ("Event Action to Event by Name: " + evt);
			});

			this.BindEvent<ExampleContext> ().ToAction (delegate(IEvent evt) {
				Debug.Log ("Action to Event by Type: " + evt);
			});
      
			this.Tie<ValueTypeEvent> (delegate(ValueTypeEvent x, IEvent e) {
				Debug.Log ("Generic Action: " + e);
			});
        
			// Uses the same string as EventByName, so this handler is keyed by both that name and
			// the ValueTypeEvent type.
			this.Tie<ValueTypeEvent> ("TEXT_NAME_EVENT", delegate(ValueTypeEvent x, IEvent e) {
				Debug.Log ("Generic Action of Value Type With Name: " + e);
			});
     
			this.BindEvent<ValueTypeEvent>().To<ValueTypeCommand>();
			this.BindEvent<ValueTypeEvent>().To<SingletonCommand>().AsSingleton();
        
			this.BindEvent<SelfExecutableEvent>().ToSelf();
		}
	}
}
