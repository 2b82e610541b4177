using System;

namespace BRARIMEX
{
	/// <summary>
	/// Bos to prevent value types from boxing on multiple assignments.
	/// </summary>
	/// <remarks>
	/// It uses <see cref="IDisposable"/> and <see cref="ICloneable"/> interfaces to reduce allocations and boxing.
	/// </remarks>
	public abstract class Box : IDisposable
	{
		public abstract Type GetValueType();


		public abstract object GetValue();


		#region	IDisposable
		public abstract void Dispose();
		#endregion
	}


	/// <inheritdoc />
	/// <remarks>
	/// It uses <see cref="IDisposable"/> and <see cref="ICloneable"/> interfaces to reduce allocations and boxing.
	/// </remarks>
	public sealed class Box<T> : Box, ICloneable, IValue, IValue<T>, ICloneable<Box<T>>
	{
		/// <summary>
		/// Most disposed boxes kept for reuse per T; a Dispose past this count does not cache the
		/// box.
		/// </summary>
		const int MaxCacheSize = 256;

		/// <summary>
		/// Static in a generic class, so each closed T keeps its own cache.
		/// </summary>
		static ArrayRange<object> _cache;

		public T value;

		#region Constructors
		public Box() {}


		public Box( T value )
		{
			this.value = value;
		}
		#endregion


		#region Static Factory
		static readonly bool isValueType;


		static Box()
		{
			isValueType = typeof( T ).IsValueType;
		}


		object IValue.Value
		{
			get { return Value; }
		}


		object ICloneable.Clone()
		{
			return Get( value );
		}


		/// <summary>
		/// A reference-type value is returned as is, not boxed. A value type reuses a cached box
		/// when one exists, else a new one is made.
		/// </summary>
		public static object Get( T value )
		{
			if( !isValueType ) return value;

			if( _cache.size < 1 ) return new Box<T>( value );

			// Pops the last cached box and nulls its slot so the cache holds no reference to a box
			// now in use.
			var box = (Box<T>)_cache.array[ --_cache.size ];
			_cache.array[ _cache.size ] = null;


			// Clears the flag so a later Dispose can return this box to the cache.
			box._inCache = false;
			box.value = value;

			return box;
		}
		#endregion


		bool _inCache;


		/// <summary>
		/// Gets boxed value.
		/// </summary>
		/// <value>The value.</value>
		public T Value
		{
			get { return value; }
		}


		public override Type GetValueType()
		{
			return typeof( T );
		}


		public override object GetValue()
		{
			return value;
		}


		#region IDisposable
		public override void Dispose()
		{
			// The value is reset even when the box is already cached or the cache is full.
			value = default( T );

			// Keeps a box disposed twice from entering the cache twice.
			if( _inCache ) return;

			if( _cache.size >= MaxCacheSize ) return;

			var emptySlotIndex = -1;

			// Reuses the last null slot below size, if any, before growing the array.
			for( var i = 0; i < _cache.size; i++ )
			{
				if( _cache.array[ i ] == null ) emptySlotIndex = i;
			}

			if( emptySlotIndex >= 0 ) _cache.array[ emptySlotIndex ] = this;
			else Arrays.Add( ref _cache.array, ref _cache.size, this );

			_inCache = true;
		}
		#endregion


		#region ICloneable
		public Box<T> Clone()
		{
			return Get( value ) as Box<T>;
		}
		#endregion


		public override string ToString()
		{
			return "Box<" + typeof( T ).Name + ">:" + value;
		}


		/// <summary>
		/// A null box converts to default(T), e.g. 0 for int.
		/// </summary>
		public static implicit operator T( Box<T> box )
		{
			return box != null ? box.value : default( T );
		}
	}
}
