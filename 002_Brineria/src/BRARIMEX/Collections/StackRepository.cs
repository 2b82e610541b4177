/*
 * Pool storage built on stacks, so the object deposited last is the one withdrawn next. The
 * untyped class accepts any object. The generic class checks the type on the untyped path and
 * forwards the typed path straight to Stack<T>.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
	public class StackRepository: System.Collections.Stack, IPoolRepository
	{
		#region constructors
		public StackRepository(){}
		public StackRepository( int capacity ): base( capacity ){}
		public StackRepository( ICollection collection ): base( collection ){}
		#endregion constructors



		public bool DepositObject( object value )
		{
			Push( value );
			return true;
		}



		/// <summary>
		/// Pop on an empty stack throws InvalidOperationException, so callers check Count first.
		/// </summary>
		public object WithdrawObject()
		{
			return Pop();
		}
	}



	public class StackRepository<T>: System.Collections.Generic.Stack<T>, IPoolRepository, IPoolRepository<T> 
	{
		#region constructors
		public StackRepository(){}
		public StackRepository( int capacity ): base( capacity ){}
		public StackRepository( IEnumerable< T > collection ): base( collection ){}
		#endregion constructors



		public bool Deposit( T value )
		{
			Push( value );
			return true;
		}


		public T Withdraw()
		{
			return Pop();
		}



		/// <summary>
		/// A value that is not a T is rejected with an exception rather than a false result.
		/// Otherwise the method always returns true.
		/// </summary>
		public bool DepositObject( object value )
		{
			if ( !( value is T ) )
				throw new System.ArgumentException( string.Format( "Can't store value of {0} type in collection {1}." , value.GetType() , this ) );

			Push( (T)value );
			return true;
		}



		public object WithdrawObject()
		{
			return Pop();
		}




		/// <summary>
		/// Explicit interface implementation that forwards to Stack&lt;T&gt;.Clear.
		/// </summary>
		void IPoolRepository.Clear()
		{
			base.Clear();
		}
	}
}
