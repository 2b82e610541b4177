/*
 * Gives a read/write handle over a value held elsewhere, with the allowed operations recorded as
 * DataAccess flags. The untyped Get and Set check access and then call the abstract GetObject and
 * SetObject. Accessor<T> fills those in with a getter and a setter delegate and adds typed Get and
 * Set that run the same check. Access is fixed by which delegates the constructor received.
 */
using System;
using BRARIMEX;

namespace BRARIMEX
{
	public abstract class Accessor : IAccessor
	{
		#region properties
		public DataAccess Access { get; protected set; }
		///<summary>Gets if it is possible to get data held by this accessor.</summary>
		public bool CanRead { get { return ( Access & DataAccess.Read ) == DataAccess.Read; } }
		///<summary>Gets if it is possible to modify data held by this accessor.</summary>
		public bool CanWrite { get { return ( Access & DataAccess.Write ) == DataAccess.Write; } }
		#endregion properties



		public object Get()
		{
			ValidateAccess( DataAccess.Read , true );
			return GetObject();
		}


		public void Set( object value )
		{
			ValidateAccess( DataAccess.Write , true );
			SetObject( value );
		}



		/// <summary>
		/// Returns true when the operation is None or all of its flags are present in Access.
		/// Otherwise it returns false, or throws InvalidOperationException if throwException is
		/// set. For example, a Read-only accessor asked for Write fails the mask test.
		/// </summary>
		public virtual bool ValidateAccess( DataAccess operation , bool throwException = false )
		{
			if ( Access == DataAccess.ReadWrite || operation == DataAccess.None )
				return true;

			if ( ( Access & operation ) == operation )
				return true;

			if ( !throwException )
				return false;

			throw new InvalidOperationException( string.Format( "Trying to {0} value without {1} access." , operation == DataAccess.Read ? "Read" : "Write" , operation ) );
		}



		protected abstract object GetObject();
		protected abstract void SetObject( object value );
	}

	public class Accessor< T > : Accessor , IAccessor , IAccessor< T >
	{
		#region fields
		private readonly Func< T > mGetter;
		private readonly Action< T > mSetter;
		#endregion fields



		#region constructors
		public Accessor( Func< T > getter )
		{
			if ( getter == null )
				throw new ArgumentNullException( "getter" );

			mGetter = getter;
			Access = DataAccess.Read;
		}

		public Accessor( Action< T > setter )
		{
			if ( setter == null )
				throw new ArgumentNullException( "setter" );

			mSetter = setter;
			Access = DataAccess.Write;
		}

		/// <summary>
		/// Each non-null delegate adds its flag. Passing two nulls leaves Access at None, so every
		/// later Get or Set throws.
		/// </summary>
		public Accessor( Func< T > getter , Action< T > setter )
		{
			if ( ( mGetter = getter ) != null )
				Access |= DataAccess.Read;
			if ( ( mSetter = setter ) != null )
				Access |= DataAccess.Write;
		}
		#endregion constructors



		public T Get()
		{
			ValidateAccess( DataAccess.Read, true );
			return mGetter.Invoke();
		}


		public void Set( T value )
		{
			ValidateAccess( DataAccess.Write, true );
			mSetter.Invoke( value );
		}



		/// <summary>
		/// Runs no access check of its own. The base Get performs the check before calling it.
		/// </summary>
		protected override object GetObject()
		{
			return mGetter.Invoke();
		}

		protected override void SetObject( object value )
		{
			// A value that is not a T fails this cast.
			mSetter.Invoke( (T) value );
		}
	}
}
