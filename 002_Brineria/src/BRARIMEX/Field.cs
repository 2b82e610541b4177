/*
 * Abstract base for observable values that hides the stored type behind object. The Value property
 * and the IAccessor members all forward to the abstract GetValue and SetValue, and subclasses call
 * the Raise methods around a change to fire ValueChanging and ValueChanged.
 */
using System;
using System.Runtime.ExceptionServices;

namespace BRARIMEX
{
	public abstract class Field : DisposableObject, IAccessor
	{
		#region Constructors
		protected Field() {}
		#endregion


		public event EventHandler<Field> ValueChanged, ValueChanging;


		public abstract Type ValueType { get; }


		public abstract object GetValue();


		public abstract bool SetValue( object value );


		#region IAccessor
		object IAccessor.Get()
		{
			return GetValue();
		}


		void IAccessor.Set( object value )
		{
			SetValue( value );
		}
		#endregion


		public object Value
		{
			get { return GetValue(); }
			set { SetValue( value ); }
		}


		public virtual DataAccess Access
		{
			get { return DataAccess.ReadWrite; }
		}


		protected virtual void RaiseValueChanged()
		{
			if( ValueChanged != null ) ValueChanged( this );
		}


		protected virtual void RaiseValueChanging()
		{
			if( ValueChanging != null ) ValueChanging( this );
		}


		protected override void Dispose( bool disposing )
		{
			ValueChanged = null;
		}
	}
}
