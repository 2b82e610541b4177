/*
 * Wraps a weak GCHandle, so the target can still be collected. GetObject, SetObject and the
 * generic Target property read or replace that handle, and Dispose frees it. Equality compares
 * handles, not targets, so two wrappers made separately for one object are unequal.
 */
using System;
using System.Runtime.InteropServices;

namespace BRARIMEX {
	public class BRARIMEXWeakReference : TinyDisposableObject {
		protected GCHandle handle;
		
		/// <summary>
		/// With a null target the handle stays default and unallocated, so IsAlive is false and
		/// GetObject returns null.
		/// </summary>
		public BRARIMEXWeakReference(object target = null) {
			if(target != null)
				handle = Allocate(target);
		}

		public bool IsAlive {
			// Target becomes null once the collector reclaims the object, even while the handle is
			// still allocated.
			get { return handle.IsAllocated && handle.Target != null; }
		}
		
		public virtual object GetObject() {
			if(IsDisposed) {
				throw new ObjectDisposedException("WeakReference", "The weak reference has been disposed!");
			}
			
			return handle.IsAllocated ? handle.Target : null;
		}
		
		public virtual void SetObject(object value) {
			if(IsDisposed) {
				throw new ObjectDisposedException("WeakReference", "The weak reference has been disposed!");
			}
			
			// The old handle is freed before a new one is made. A null value leaves the handle
			// freed, so later reads return null.
			if(handle.IsAllocated)
				handle.Free();
			
			if (value != null)
                handle = Allocate(value);
		}
		
		public override bool Equals(object obj) {
			var self = obj as BRARIMEXWeakReference;
			
			return self != null && handle.Equals(self.handle);
		}
		
		public override int GetHashCode() {
			return handle.GetHashCode();
		}
		
		protected GCHandle Allocate(object target) {
			return GCHandle.Alloc(target, GCHandleType.Weak);
		}
		
		/// <summary>
		/// The handle is freed after the base dispose, and only if it is still allocated.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			
			if(handle.IsAllocated)
				handle.Free();
		}
		
		public static bool operator ==(BRARIMEXWeakReference x, BRARIMEXWeakReference y) {
			if(ReferenceEquals(x, null) && ReferenceEquals(y, null))
				return true;
			if(ReferenceEquals(x, null) || ReferenceEquals(y, null))
				return false;
			
			return x.Equals(y);
		}
		
		public static bool operator !=(BRARIMEXWeakReference x, BRARIMEXWeakReference y) {
			return !(x == y);
		}
	}
	
	/// <summary>
	/// Holds a typed object that hasn't been targeted for garbage collection.
	/// </summary>
	/// <typeparam name="T">Type of the target.</typeparam>
	/// <seealso cref="BRARIMEX.BRARIMEXWeakReference"/>
	/// <seealso cref="System.WeakReference"/>
	public class BRARIMEXWeakReference<T> : BRARIMEXWeakReference where T : class {
		public BRARIMEXWeakReference(T target = null) : base(target) { }
		
		public override void SetObject(object value) {
			// A null value passes this check and clears the reference. Any other value that is not
			// a T throws before the old handle is touched.
			if(value != null && !(value is T)) {
				throw new InvalidCastException(string.Format("The value must be {0} type! Value type = {1}", typeof(T), value.GetType()));
			}
			
			base.SetObject(value);
		}

		public T Target {
			get { return GetObject() as T; }
			set { SetObject(value); }
		}
		
		public static implicit operator T(BRARIMEXWeakReference<T> weakReference) {
			return weakReference == null ? null : weakReference.Target;
		}
		
		/// <summary>
		/// Each conversion allocates a fresh handle, so converting the same object twice gives two
		/// wrappers that == reports as unequal.
		/// </summary>
		public static implicit operator BRARIMEXWeakReference<T>(T target) {
			return new BRARIMEXWeakReference<T>(target);
		}
	}
}
