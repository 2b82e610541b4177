/*
 * Stores values of type T keyed by NameKey32, with int overloads that look keys up by a number.
 * Modify writes only when the value actually changes and reports whether it did. The indexer
 * setters go through Modify. ToString borrows a builder from StringBuilderPool and gives it back.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
	public class QuickPropertyCollection<T>: ICanCopy< QuickPropertyCollection<T> >
	{
		protected Dictionary< NameKey32 , T > dictionary;



		public QuickPropertyCollection()
		{
			dictionary = new Dictionary<NameKey32 , T>();
		}



		/// <summary>
		/// This single static key is shared by every instance with the same T. Each int overload
		/// overwrites its key field before using it, so the key is only valid until the next such
		/// call.
		/// </summary>
		protected static NameKey32 fake = default( NameKey32 );

		/// <summary>
		/// Возвращает количество эелементов в свойстве.
		/// </summary>
		public int Count { get{ return dictionary.Count; } }

		#region QuickPropertyCollection indexer
		/// <summary>
		/// Возвращает или устанавливает значение свойства по идентификатору.
		/// </summary>
		/// <returns>
		/// Запрашиваемое свойства.
		/// </returns>
		public T this[ int identity ]
		{
			get
			{
				fake.key = identity;
				// A missing key throws KeyNotFoundException. Use Get with a default value to avoid
				// that.
				return dictionary[ fake ];
			}
			set { Modify( identity , value ); }
		}


		/// <summary>
		/// Возвращает или устанавливает значение по идентификатору.
		/// </summary>
		/// <returns>
		/// Запрашиваемое свойство.
		/// </returns>
		public T this[ NameKey32 identity ]
		{
			get { return dictionary[ identity ]; }
			set { Modify( identity , value ); }
		}
		#endregion QuickPropertyCollection indexer



		#region Get
		public T Get( int identity , T byDefault )
		{
			fake.key = identity;

			T result;
			return dictionary.TryGetValue( fake , out result ) ? result : byDefault;
		}

		public T Get( NameKey32 identity , T byDefault )
		{
			T result;
			return dictionary.TryGetValue( identity , out result ) ? result : byDefault;
		}
		#endregion Get



		#region Modify
		public bool Modify( int identity , T value )
		{
			fake.key = identity;

			T currect;
			// Returns false without writing when the key exists and the stored value is equal by
			// EqualityComparer<T>.Default. For example, Modify(5, 3) returns true the first time
			// and false the second.
			if ( dictionary.TryGetValue( fake , out currect ) && EqualityComparer< T >.Default.Equals( currect , value ) )
				return false;

			dictionary[ fake ] = value;
			return true;
		}

		public bool Modify( NameKey32 identity , T value )
		{
			T currect;
			if ( dictionary.TryGetValue( identity , out currect ) && EqualityComparer< T >.Default.Equals( currect , value ) )
				return false;

			this.dictionary[ identity ] = value;
			return true;
		}
		#endregion Modify


		#region Copy methods

		/// <summary>
		/// Copies the other collection's entries in, overwriting keys both share. Keys found only
		/// in this collection are kept. A null other throws.
		/// </summary>
		public void Copy( QuickPropertyCollection<T> other )
		{
			var enumerator = other.dictionary.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				var pair = enumerator.Current;
				dictionary[ pair.Key ] = pair.Value;
			}
		}
		#endregion Copy methods



		#region Remove methods
		public bool Remove( NameKey32 identity )
		{
			return dictionary.Remove( identity );
		}


		public bool Remove( int identity )
		{
			fake.key = identity;
			return dictionary.Remove( fake );
		}
		#endregion Remove methods



		#region Clear methods

		/// <summary>
		/// Удаляет все элементы из свойства.
		/// </summary>
		public void Clear()
		{
			dictionary.Clear();
		}
		#endregion Clear methods

		public override string ToString()
		{
			if ( dictionary == null )
				return string.Empty;

			// Each entry is written on its own line as key text, a colon, and the value. The
			// builder is returned to the pool together with reading its text.
			var builder = StringBuilderPool.Lazy.Get();
			var enumerator = dictionary.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				var pair = enumerator.Current;
				builder.AppendLine( (string)pair.Key + ": " + pair.Value );
			}

			return StringBuilderPool.Lazy.GetTextBeforeReturn( builder );
		}
	}
}
