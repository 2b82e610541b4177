/*
 * A result succeeds while error is null, and Fail builds a failed T that carries a non-null error.
 * The true, false and | operators allow a || b, which returns a if it succeeded and otherwise
 * evaluates and returns b.
 */
using System;

namespace BRARIMEX
{
	public class ResultObject: INullable, IResult
	{
		protected System.Exception error;


		#region Constructors
		public ResultObject() {}
		#endregion


		public bool HasValue
		{
			get { return error == null; }
		}


		public System.Exception Error
		{
			get { return error; }
		}


		public static T Fail<T>( System.Exception error )
			where T: ResultObject, new()
		{
			if( error == null ) throw new ArgumentNullException( "error" );

			var result = new T();

			result.error = error;

			return result;
		}


		public static ResultObject operator |( ResultObject left, ResultObject right )
		{
			return left.HasValue ? left : right;
		}


		public static bool operator true( ResultObject result )
		{
			return result.HasValue;
		}


		public static bool operator false( ResultObject result )
		{
			return !result.HasValue;
		}
	}
}
