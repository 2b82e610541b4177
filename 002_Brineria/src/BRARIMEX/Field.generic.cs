/*
 * Typed observable value that stores a T and fires change events only when a new value differs
 * from the current one by the default equality comparer. The typed events shadow the base ones,
 * and each Raise override fires the base handlers before the typed ones, so both sets of handlers
 * see every change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace BRARIMEX
{
	public class Field<T> : Field, IAccessor<T>
	{
		T _value;


		#region Constructors
		public Field( [Optional] T defaultValue )
		{
			_value = defaultValue;
		}
		#endregion


		private static readonly Type FieldValueType = typeof( T );


		public new event EventHandler<Field<T>> ValueChanged, ValueChanging;




		#region IAccessor
		T IAccessor<T>.Get()
		{
			return Get();
		}


		void IAccessor<T>.Set( T value )
		{
			Set( value );
		}
		#endregion


		public override Type ValueType
		{
			get { return Field<T>.FieldValueType; }
		}


		public T Value
		{
			get { return _value; }
			set { Set( value ); }
		}


		public T Get()
		{
			return _value;
		}


		/// <summary>
		/// Order matters: ValueChanging handlers still read the old value and ValueChanged handlers
		/// the new one. An equal value returns false and raises no events.
		/// </summary>
		public bool Set( T value )
		{
			if( EqualityComparer<T>.Default.Equals( _value, value ) ) return false;

			RaiseValueChanging();

			_value = value;

			RaiseValueChanged();

			return true;
		}


		public sealed override object GetValue()
		{
			return Get();
		}


		/// <summary>
		/// The cast throws if value is not a T, or if it is null when T is a value type.
		/// </summary>
		public sealed override bool SetValue( object value )
		{
			return Set( (T)value );
		}


		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );

			ValueChanged = null;

			_value = default( T );
		}


		protected override void RaiseValueChanged()
		{
			base.RaiseValueChanged();

			if( ValueChanged != null ) ValueChanged( this );
		}


		protected override void RaiseValueChanging()
		{
			base.RaiseValueChanging();

			if( ValueChanging != null ) ValueChanging( this );
		}


		public static implicit operator T( Field<T> field )
		{
			return field.Value;
		}
	}
}
