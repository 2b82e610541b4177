/*
 * Keyed value store that raises OnPropertyChanged with the key's name on each real change. Modify,
 * Remove and Clear send notifications; unchanged writes and failed removals send none. The indexer
 * setter routes through Modify. Dispose drops the dictionary; after that ToString returns an empty
 * string, and members that use the dictionary throw.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Reactive;

namespace BRARIMEX.Collections
{
	public class QuickReactivePropertyCollection< T >: ReactiveObject
	{
		protected Dictionary< NameKey32 , T > dictionary;



		public QuickReactivePropertyCollection()
		{
			dictionary = new Dictionary<NameKey32 , T>();
		}



		/// <summary>
		/// Возвращает количество эелементов в свойстве.
		/// </summary>
		public virtual int Count { get{ return dictionary.Count; } }



		#region indexer
		/// <summary>
		/// Возвращает или устанавливает значение свойства по идентификатору.
		/// </summary>
		/// <returns>
		/// Запрашиваемое свойства.
		/// </returns>
		public virtual T this[ NameKey32 identity ]
		{
			get { return dictionary[ identity ]; }
			set { Modify( identity , value ); }
		}
		#endregion indexer



		#region Get
		public T Get( int identity , T byDefault )
		{
			T result;
			// Looks the value up under a key built from a null name and the given number.
			return dictionary.TryGetValue( new NameKey32( (string)null , identity ) , out result ) ? result : byDefault;
		}

		public T Get( NameKey32 identity , T byDefault )
		{
			T result;
			return dictionary.TryGetValue( identity , out result ) ? result : byDefault;
		}
		#endregion Get



		#region Modify methods
		public bool Remove( NameKey32 identity )
		{
			if ( !this.dictionary.Remove( identity ) )
				return false;

			OnPropertyChanged( identity.name );
			return true;
		}

		/// <summary>
		/// An equal value already stored returns false and raises no notification. Otherwise the
		/// value is stored first, so handlers read the new value.
		/// </summary>
		public bool Modify( NameKey32 identity , T value )
		{
			T currect;
			if ( dictionary.TryGetValue( identity , out currect ) && EqualityComparer<T>.Default.Equals( currect , value ) )
				return false;

			dictionary[ identity ] = value;
			OnPropertyChanged( identity.name );

			return true;
		}
		#endregion Modify methods



		#region Clear methods
		/// <summary>
		/// Удаляет все элементы из свойства.
		/// </summary>
		public void Clear()
		{
			// Names are gathered into a pooled list before clearing, because the key collection
			// cannot be read once the dictionary is empty.
			var cache = BRARIMEX.Collections.ListPool< string >.Lazy.Get();
			var enumerator = dictionary.Keys.GetEnumerator();

			while ( enumerator.MoveNext() )
				cache.Add( enumerator.Current.name );

			// Notifications are raised only after the dictionary is emptied, so every handler sees
			// the cleared state. The pooled list is handed back at the end.
			dictionary.Clear();

			var count = cache.Count;
			for ( var order = 0 ; order < count ; order++ )
				OnPropertyChanged( cache[ order ] );

			BRARIMEX.Collections.ListPool< string >.Lazy.Return( cache );
		}
		#endregion Clear methods



		public override string ToString()
		{
			if ( dictionary == null )
				return string.Empty;

			var builder = StringBuilderPool.Lazy.Get();

			var enumerator = dictionary.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				var pair = enumerator.Current;
				builder.AppendLine( (string)pair.Key + ": " + pair.Value );
			}

			return StringBuilderPool.Lazy.GetTextBeforeReturn( builder );
		}



		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			this.dictionary = null;
		}
	}
}
