/*
 * Builds a tree of controls in which each child list and each parent link point at each other.
 * Setting Parent moves the control from the old parent's list into the new one. Adding or removing
 * through the Controls interface raises list events, whose handlers set or clear the parent link
 * and detach the element from any previous parent.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Brineria.UI.Controls {
	public class Control : BRARIMEX.Reactive.ReactiveObject {
		/// <summary>
		/// Only Add, Remove and Clear called through ICollection&lt;T&gt; or IList&lt;T&gt; raise
		/// events; calls on the NotifyList type itself, and Insert, RemoveAt or indexer writes, go
		/// straight to List&lt;T&gt; silently.
		/// </summary>
		public class NotifyList<T> : List<T>, IList<T> {

			#region objects
			protected bool events = true;
			#endregion
			
			#region constructor
			public NotifyList () : base() {
			}
			#endregion
			
			#region public 
			public event Action<IEnumerable<T>> Added;
			
			void ICollection<T>.Add(T item) {
				base.Add(item);
			
				if (!Events)  { return; }
			
				OnAdded(Enumerable.Repeat(item, 1));
			}
			
			public event Action<IEnumerable<T>> Removed;
			
			void ICollection<T>.Clear() {
				if (Events) {
					// Copies the items first so handlers still receive what was removed.
					var cache = new List<T>(this);
					
					base.Clear();
					OnRemoved(cache);
				}
				else {
					base.Clear();
				}
			}
			
			bool ICollection<T>.Remove(T item) {
				if (!base.Remove(item)) { return false; }
					
				if (!Events) { return true; }
			
				OnRemoved(Enumerable.Repeat(item, 1));
				return true;
			}
			
			public bool Events {
				get { return events; }
				set { events = value; }
			}
			
			protected virtual void OnAdded(IEnumerable<T> elements) {
				if (Added != null) {
					Added(elements);
				}
			}
			
			protected virtual void OnRemoved(IEnumerable<T> elements) {
				if (Removed != null) {
					Removed(elements);
				}
			}
			#endregion
		}
		
		#region static
		protected readonly NotifyList<Control> controls;
		#endregion
		
		#region objects
		protected Control parent;
		#endregion
		
		#region constructor
		public Control() : base() {
			controls = new NotifyList<Control> ();
			// The handlers are virtual, so subclasses such as RadioBox see every notified change.
			controls.Added += OnControlsAdded;
			controls.Removed += OnControlsRemoved;
		}
		#endregion
		
		#region public
		public Control Parent {
			get { return parent; }
			set {
				if (parent == value) { return; }
			
				OnParentChanging (value);
				// The field is assigned before OnParentChanged runs, and the list calls on the
				// concrete type raise no events, so the list handlers do not run on this path.
				OnParentChanged (parent = value);
			}
		}

		public IList<Control> Controls {
			get { return controls; }
		}
		#endregion
		
		#region virtual
		protected virtual void OnParentChanging(Control value) {		
			if (parent != null) {
				parent.controls.Remove (this);
			}
		}
		
		protected virtual void OnParentChanged(Control value) {
			if (value != null) {
				value.controls.Add (this);
			}
		}
		#endregion
		
		#region protected 
		protected virtual void OnControlsAdded(IEnumerable<Control> objects) {
			foreach (var element in objects) {
				if (element.parent != null && element.parent != this) {
					element.parent.controls.Remove (element);
				}
				element.parent = this;
			}
		}
		
		protected virtual void OnControlsRemoved(IEnumerable<Control> objects) {
			foreach (var element in objects) {
				element.parent = null;
			}
		}
		#endregion
	}
}
