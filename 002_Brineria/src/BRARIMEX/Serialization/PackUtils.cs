/*
 * Extension helpers over packs (key/value stores of PackValue), in three groups: reads that turn a
 * key into a typed value with a fallback, copying and flattening of packs, and serialization calls
 * that all go through one static SerializationContext. The out-style reads report success only
 * when the key exists and its value converts, and otherwise assign the caller's default. The
 * ref-style reads use the caller's current variable as that default. The clone and copy helpers
 * serialize into a temporary pack from PackFactory and deserialize from it, and the using block
 * disposes that pack once the target is filled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace BRARIMEX.Serialization
{
	public static class PackUtils
	{
		/// <summary>
		/// Every serialization helper below reads this one static field, so assigning Context
		/// changes the context used by all later Pack, Unpack, clone and copy calls.
		/// </summary>
		private static SerializationContext _context = new SerializationContext();

		#region Read Methods
		// Receives a boolean indicating if the key is found and outputs the value.
		public static bool Get( this IPackReadOnly pack, PackKey key, out PackValue value )
		{
			// A null pack is treated like a missing key, so value becomes default(PackValue) and
			// the method returns false.
			if( pack != null && pack.TryGetValue( key, out value ) ) return true;
			value = default( PackValue );
			return false;
		}

		/// <summary>
		/// The caller's fallback is assigned only on a miss, and the method still returns false
		/// even though value now holds it.
		/// </summary>
		public static bool Get( this IPackReadOnly pack, PackKey key, out PackValue value, PackValue defaultValue )
		{
			if( pack != null && pack.TryGetValue( key, out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Get( this IPackReadOnly pack, PackKey key, out bool value, bool defaultValue = false )
		{
			PackValue v;
			// The key must exist and AsBool must also succeed; a stored value that cannot be read
			// as a bool yields defaultValue and false, just like a missing key.
			if( pack != null && pack.TryGetValue( key, out v ) && v.AsBool( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Get( this IPackReadOnly pack, PackKey key, out int value, int defaultValue = 0 )
		{
			PackValue v;
			if( pack != null && pack.TryGetValue( key, out v ) && v.AsInt32( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Get( this IPackReadOnly pack, PackKey key, out uint value, uint defaultValue = 0U )
		{
			PackValue v;
			if( pack != null && pack.TryGetValue( key, out v ) && v.AsUInt32( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Get( this IPackReadOnly pack, PackKey key, out long value )
		{
			PackValue v;
			if( pack != null && pack.TryGetValue( key, out v ) && v.AsInt64( out value ) ) return true;
			// A miss or a failed AsInt64 gives 0, the same result as the next overload called with
			// defaultValue 0.
			value = 0;
			return false;
		}

		public static bool Get( this IPackReadOnly pack, PackKey key, out long value, long defaultValue )
		{
			PackValue v;
			if( pack != null && pack.TryGetValue( key, out v ) && v.AsInt64( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Get( this IPackReadOnly pack, PackKey key, out ulong value, ulong defaultValue = 0 )
		{
			PackValue v;
			if( pack != null && pack.TryGetValue( key, out v ) && v.AsUInt64( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		/// <summary>
		/// Because of [Optional] with no default, a call that omits defaultValue passes default(T),
		/// the enum's zero value.
		/// </summary>
		public static bool Enum<T>( this IPackReadOnly pack, PackKey key, out T value, [Optional] T defaultValue ) where T : struct, IComparable, IFormattable, IConvertible
		{
			PackValue v;
			if( pack != null && pack.TryGetValue( key, out v ) && v.AsEnum( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool String( this IPackReadOnly pack, PackKey key, out string value, string defaultValue = null )
		{
			PackValue v;
			// Only a reference that already is a string counts; a stored number is not converted,
			// unlike Text below.
			if( pack != null && pack.TryGetValue( key, out v ) && v.reference is string )
			{
				value = v.reference as string;
				return true;
			}

			value = defaultValue;
			return false;
		}

		public static bool Text( this IPackReadOnly pack, PackKey key, out string value, string defaultValue = null )
		{
			PackValue v;
			if( pack != null && pack.TryGetValue( key, out v ) )
			{
				// Any present key succeeds here, because AsText converts whatever the value holds,
				// so true does not mean the value was a string.
				value = v.AsText();
				return true;
			}

			value = defaultValue;
			return false;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref bool value )
		{
			PackValue v;
			// A missing key leaves the caller's variable untouched and returns false.
			if( !pack.TryGetValue( key, out v ) ) return false;
			// The current value is saved because AsBool assigns its out argument even when the
			// conversion fails, and the saved value is restored below in that case.
			bool defaultValue = value;
			if( v.AsBool( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref int value )
		{
			PackValue v;
			if( !pack.TryGetValue( key, out v ) ) return false;
			int defaultValue = value;
			if( v.AsInt32( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref uint value )
		{
			PackValue v;
			if( !pack.TryGetValue( key, out v ) ) return false;
			uint defaultValue = value;
			if( v.AsUInt32( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref long value )
		{
			PackValue v;
			if( !pack.TryGetValue( key, out v ) ) return false;
			long defaultValue = value;
			if( v.AsInt64( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref ulong value )
		{
			PackValue v;
			if( !pack.TryGetValue( key, out v ) ) return false;
			ulong defaultValue = value;
			if( v.AsUInt64( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref float value )
		{
			PackValue v;
			if( !pack.TryGetValue( key, out v ) ) return false;
			var defaultValue = value;
			if( v.AsFloat( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref double value )
		{
			PackValue v;
			if( !pack.TryGetValue( key, out v ) ) return false;
			var defaultValue = value;
			if( v.AsDouble( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref bool? value )
		{
			PackValue v;
			bool result;
			// The nullable overloads convert into a local and assign only on success, so a failed
			// read leaves value unchanged, including when it is null.
			if( !pack.TryGetValue( key, out v ) || !v.AsBool( out result ) ) return false;
			value = result;
			return true;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref int? value )
		{
			PackValue v;
			int result;
			if( !pack.TryGetValue( key, out v ) || !v.AsInt32( out result ) ) return false;
			value = result;
			return true;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref float? value )
		{
			PackValue v;
			float result;
			if( !pack.TryGetValue( key, out v ) || !v.AsFloat( out result ) ) return false;
			value = result;
			return true;
		}

		/// <summary>
		/// Uses the same save-and-restore pattern as the Ref overloads, so a stored value that
		/// AsEnum cannot convert leaves value as it was.
		/// </summary>
		public static bool EnumRef<T>( this IPackReadOnly pack, PackKey key, ref T value ) where T : struct, IComparable, IFormattable, IConvertible
		{
			PackValue v;
			if( !pack.TryGetValue( key, out v ) ) return false;
			var defaultValue = value;
			if( v.AsEnum( out value ) ) return true;
			value = defaultValue;
			return false;
		}

		public static bool Ref( this IPackReadOnly pack, PackKey key, ref string value )
		{
			PackValue v;
			// Only string references are taken, and anything else leaves value unchanged.
			if( !pack.TryGetValue( key, out v ) || !( v.reference is string ) )
				return false;
			value = (string)v.reference;
			return true;
		}

		// Receives the value of the key and a default value if it doesn't exist.
		public static bool Bool( this IPackReadOnly pack, PackKey key, bool defaultValue = false )
		{
			PackValue v;
			// When the key exists, the fallback is also passed to AsBool, so an unconvertible
			// stored value yields defaultValue too; the caller cannot tell a miss from a stored
			// value equal to the default.
			return pack != null && pack.TryGetValue( key, out v ) ? v.AsBool( defaultValue ) : defaultValue;
		}

		public static int Int32( this IPackReadOnly pack, PackKey key, int defaultValue = 0 )
		{
			PackValue v;
			return pack != null && pack.TryGetValue( key, out v ) ? v.AsInt32( defaultValue ) : defaultValue;
		}

		public static long Int64( this IPackReadOnly pack, PackKey key, long defaultValue = 0L )
		{
			PackValue v;
			return pack != null && pack.TryGetValue( key, out v ) ? v.AsInt64( defaultValue ) : defaultValue;
		}

		public static float Float( this IPackReadOnly pack, PackKey key, float defaultValue = 0f )
		{
			PackValue v;
			return pack != null && pack.TryGetValue( key, out v ) ? v.AsFloat( defaultValue ) : defaultValue;
		}

		public static T Enum<T>( this IPackReadOnly pack, PackKey key, [Optional] T defaultValue ) where T : struct, IComparable, IFormattable, IConvertible
		{
			PackValue v;
			// Same as the out-style Enum above, but returns the value; a missing key or a failed
			// AsEnum gives defaultValue, which is the zero enum value when omitted.
			return pack != null && pack.TryGetValue( key, out v ) ? v.AsEnum( defaultValue ) : defaultValue;
		}

		public static string String( this IPackReadOnly pack, PackKey key, string defaultValue = null )
		{
			PackValue v;
			// The same string-only rule as the out-style String overload: a stored non-string
			// gives defaultValue.
			return ( pack != null && pack.TryGetValue( key, out v ) && v.reference is string ) ? v.reference as string : defaultValue;
		}

		public static string Text( this IPackReadOnly pack, PackKey key, string defaultValue = null )
		{
			PackValue v;
			return ( pack != null && pack.TryGetValue( key, out v ) ) ? v.AsText() : defaultValue;
		}
		#endregion

		#region Write Methods
		public static bool Has( this IPackObject pack, PackKey key )
		{
			// A null pack reports false rather than throwing.
			return ( pack != null && pack.ContainsKey( key ) );
		}

		public static bool Get( this IPackObject pack, PackKey key, out PackValue value )
		{
			// A null pack gives default(PackValue) and false; otherwise the result is exactly what
			// TryGetValue returns.
			if( pack != null ) return pack.TryGetValue( key, out value );
			value = default( PackValue );
			return false;
		}
		#endregion

		#region Other
		public static void CopyTo( this IPackReadOnly source, IPackObject destination )
		{
			// A null source copies nothing.
			if( source == null )
				return;

			// Each key is written with overwriteIfExist set, so source values replace same-key
			// values in destination, while destination keys the source lacks are kept.
			foreach( PackKey key in source.Keys )
				destination.Write( key, source[key], overwriteIfExist: true );
		}

		public static PackValue[] ToValueArray( this IPackReadOnly pack )
		{
			int count = ( pack != null ) ? pack.Count : 0;
			// A null or empty pack returns Arrays<PackValue>.Empty instead of allocating a new
			// array.
			if( count < 1 ) return Arrays<PackValue>.Empty;

			int i = 0;
			// The array is sized from Count and filled in Keys enumeration order, so the index of
			// a value follows that order and not any key value.
			var values = new PackValue[count];

			foreach( PackKey key in pack.Keys )
				values[ i++ ] = pack[key];

			return values;
		}

		public static T[] ToValueArray<T>( this IPackReadOnly pack, Func<PackValue, T> transform )
		{
			int count = ( pack != null ) ? pack.Count : 0;
			if( count < 1 ) return Arrays<T>.Empty;

			int i = 0;
			var values = new T[count];

			foreach( PackKey key in pack.Keys )
				values[ i++ ] = transform(pack[key]);

			return values;
		}
		#endregion

		#region Serialization
		public static SerializationContext Context
		{
			get { return _context; }
			set { _context = value; }
		}

		public static void Pack<T>( this T instance, IPackWriteOnly info ) where T : ISerializeable
		{
			// Packing calls the instance's own Serialize with the shared context, whereas
			// unpacking goes through the context's Deserialize.
			instance.Serialize( info, _context );
		}

		public static void Unpack<T>( this T instance, IPackReadOnly info ) where T : class, IDeserializable
		{
			_context.Deserialize( info, (object)instance );
		}

		public static object Unpack( this IPackReadOnly info, object instance )
		{
			return _context.Unpack( info, instance );
		}

		public static object Unpack( this IPackReadOnly info, Type objectType )
		{
			// Passes a null instance together with objectType, for the case where no existing
			// object is supplied.
			return _context.Unpack( info, (object)null, objectType );
		}

		public static T Unpack<T>( this IPackReadOnly info, [Optional] T instance )
		{
			return _context.Unpack<T>( info, instance );
		}

		public static PackValue Serialize<T>( this T instance ) where T : ISerializeable
		{
			return _context.Serialize<T>( instance );
		}

		public static PackValue SerializeList<T>( this IList<T> items ) where T : ISerializeable
		{
			return _context.SerializeList<T>( items );
		}

		public static T SerialzieClone<T>( this T source ) where T : ISerializeable, IDeserializable
		{
			using( IPackObject pack = PackFactory.Get() )
			{
				// The source is written into the temporary pack first, then a fresh T from the
				// context is filled from it, so the clone shares no state with source except
				// through the values the pack holds.
				source.Serialize( pack, _context );
				T clone = _context.Create<T>();
				_context.Deserialize( (IPackReadOnly)pack, (object)clone );
				return clone;
			}
		}

		public static void SerializeCopyTo( this ISerializeable source, IDeserializable destination, bool additive = false )
		{
			using( IPackObject pack = PackFactory.Get() )
			{
				source.Serialize( pack, _context );
				// Unless additive, destination is reset first so that state missing from the
				// source does not survive; with additive true, source values are layered over
				// existing state.
				if( !additive ) ResetObject( destination );
				_context.Deserialize( (IPackReadOnly)pack, (object)destination );
			}
		}

		public static void SerializeCopyTo( object source, object destination, bool additive = false )
		{
			using( IPackObject pack = PackFactory.Get() )
			{
				// This overload uses the context's Pack and Unpack rather than the interface
				// methods, so it takes any objects.
				_context.Pack( source, (IPackWriteOnly)pack );
				if( !additive ) ResetObject( destination );
				_context.Unpack( (IPackReadOnly)pack, destination );
			}
		}

		private static void ResetObject( object instance )
		{
			// Objects that are not IResetable are left as they are, so a non-additive copy into
			// them still keeps old state that the source does not overwrite.
			IResetable resetable = instance as IResetable;
			if( resetable != null ) resetable.Reset();
		}
		#endregion
	}
}
