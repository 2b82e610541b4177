/*
 * Turns GUI key events into static KeyDown and KeyUp notifications. The first subscription to
 * either event creates the single instance, whose constructor submits it to Runtime, and Dispose
 * revokes it. OnCustomGUI reads Event.current and forwards each key press or release to every
 * non-null callback in the matching list. Shift keys are also polled through Input by ProcessKeys.
 */
using UnityEngine;
using BRARIMEX;
using System;

namespace Brineria.Game.UI {
	public class UIKeyEvents : RuntimeComponent, IDisposable, IGUIComponent, IInitializeComponent {

		protected static UIKeyEvents events;
		protected static EventList<Action<KeyCode>> keyUpEvents;
		protected static EventList<Action<KeyCode>> keyDownEvents;

		private bool _enabled = true;
		public bool Enabled {
			get {
				return _enabled;
			}
			set {
				_enabled = value;
			}
		}

		public static event Action<KeyCode> KeyUp {
			add {
				// The instance is created lazily on the first subscription. Removing handlers
				// never clears it, so it stays submitted until disposed.
				if( events == null ) {
					events = new UIKeyEvents();
				}
				keyUpEvents += value;
			}
			remove {
				keyUpEvents -= value;
			}
		}
		public static event Action<KeyCode> KeyDown {
			add {
				if( events == null ) {
					events = new UIKeyEvents();
				}
				keyDownEvents += value;
			}
			remove {
				keyDownEvents -= value;
			}
		}

		protected static void OnKeyUp( KeyCode key ) {
			// Returns early when no handler list exists yet.
			if( keyUpEvents == null ) { return; }

			foreach( var callback in keyUpEvents ) {
				if( callback != null ) {
					callback( key );
				}
			}
		}

		protected static void OnKeyDown( KeyCode key ) {
			if( keyDownEvents == null ) { return; }

			foreach( var callback in keyDownEvents ) {
				if( callback != null ) {
					callback( key );
				}
			}
		}

		private UIKeyEvents() {
			Runtime.Submit( this );
		}

		public void OnCustomGUI() {
			Event e = Event.current;
			switch( e.type ) {
				case EventType.KeyDown:
					OnKeyDown( e.keyCode );
					break;

				case EventType.KeyUp:
					OnKeyUp( e.keyCode );
					break;
			}

			// Shift keys are also polled through Input, while a modifier is held or a Shift key is released.
			if( e.modifiers != EventModifiers.None || Input.GetKeyUp( KeyCode.LeftShift ) || Input.GetKeyUp( KeyCode.RightShift ) ) {
				ProcessKeys( e );
			}
		}
		protected static KeyCode[] special = {
			KeyCode.LeftShift,	KeyCode.RightShift,
		};
		private int lastProcessedFrame = -1;
		protected void ProcessKeys( Event e ) {
			// Fires Shift changes at most once per frame even when OnCustomGUI runs several times
			// in that frame. The field starts at -1, so the first frame is not skipped.
			if( lastProcessedFrame == Time.frameCount ) { return; }
			lastProcessedFrame = Time.frameCount;
			foreach( var key in special ) {
				// A Shift key pressed this frame reports KeyDown, and one released this frame
				// reports KeyUp.
				if( Input.GetKeyDown( key ) ) {
					OnKeyDown( key );
				} else if( Input.GetKeyUp( key ) ) {
					OnKeyUp( key );
				}
			}
		}

		protected override void Dispose( bool disposing ) {
			Runtime.Revoke( this );
		}
	}
}
