/*
 * Holds one serialized value as a tagged struct: either a primitive (bool, byte, char, 32- and
 * 64-bit integers, float, double, DateTime) kept in an 8-byte payload that several numeric fields
 * overlay, or any object reference. The reference slot also decides the kind. Primitive
 * constructors put a PackTypeRef tag object there, and GetPrimitiveType reads it back. Most
 * accessors switch on that kind. The As* readers convert between kinds with narrowing casts and
 * rounding, and pass other references to PrimitiveTypeConverter. Parse, Generic, the cast
 * operators and the text helpers are thin layers over the same constructors and readers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BRARIMEX.IO;

namespace BRARIMEX.Runtime.Serialization
{
	using BRARIMEX.Serialization;

	[StructLayout(LayoutKind.Explicit)]
	public partial struct PackValue
	{
		/// <summary>
		/// Maps a runtime Type, looked up with the supplied comparer, to the kind used to store it.
		/// Only the listed types count as native. A type such as short or int? is absent, and
		/// callers then treat its values as plain objects. string maps to Object because text is
		/// kept in the reference slot, not in the payload.
		/// </summary>
		private static readonly Dictionary<object, PackValueType> nativeTypes = new Dictionary<object, PackValueType>(10, ReferenceEquality.Default)
		{
			{typeof(bool), PackValueType.Bool},
			{typeof(byte), PackValueType.UInt8},
			{typeof(char), PackValueType.Char},
			{typeof(int), PackValueType.Int32},
			{typeof(uint), PackValueType.UInt32},
			{typeof(long), PackValueType.Int64},
			{typeof(ulong), PackValueType.UInt64},
			{typeof(float), PackValueType.Single},
			{typeof(double), PackValueType.Double},
			{typeof(string), PackValueType.Object},
			{typeof(DateTime), PackValueType.DateTime}
		};

		/// <summary>
		/// The reference stays null, which GetPrimitiveType reports as Empty. default(PackValue)
		/// has the same state.
		/// </summary>
		public static readonly PackValue Empty = new PackValue (null);
		/// <summary>
		/// Shared zero-length array for callers that need an empty list of values.
		/// </summary>
		public static readonly PackValue[] EmptyArray = new PackValue[0];

		/// <summary>
		/// The four numeric fields share offset 0, so they are views of one 8-byte payload. Which
		/// view is meaningful depends on the kind encoded in reference. For example, an Int32 of -5
		/// reads as int64 -5 but as uint64 18446744073709551611.
		/// </summary>
		[FieldOffset(0)]
		public readonly long int64;
		[FieldOffset(0)]
		public readonly ulong uint64;
		[FieldOffset(0)]
		public readonly float single;
		[FieldOffset(0)]
		public readonly double @double;
		/// <summary>
		/// Offset 8 puts the reference after the 8-byte payload so it overlaps none of the numeric
		/// views, which the runtime requires of reference fields in an explicit layout.
		/// </summary>
		[FieldOffset(8)]
		public readonly object reference;
		
		#region Constructors.
		/// <summary>
		/// Each primitive constructor stores a PackTypeRef tag naming its kind and writes the bits
		/// through a view. Byte, char and bool are zero-extended into uint64.
		/// </summary>
		public PackValue (byte value)
		{
			reference = PackTypeRef.Byte;
			uint64 = value;
		}

		public PackValue (char value)
		{
			reference = PackTypeRef.Char;
			uint64 = value;
		}

		/// <summary>
		/// Stored as 1 or 0, so readers that test the payload for nonzero recover the flag.
		/// </summary>
		public PackValue (bool value)
		{
			reference = PackTypeRef.Bool;
			uint64 = value ? 1UL : 0UL;
		}

		/// <summary>
		/// Writing through int64 sign-extends, so AsInt32 and AsInt64 both read the value back
		/// unchanged.
		/// </summary>
		public PackValue (int value)
		{
			reference = PackTypeRef.Int32;
			int64 = value;
		}

		/// <summary>
		/// A uint widens to long with zero extension: 4000000000 is the same number in the int64
		/// and uint64 views. This is why readers may use either view for this kind.
		/// </summary>
		public PackValue (uint value)
		{
			reference = PackTypeRef.UInt32;
			int64 = value;
		}

		public PackValue (long value)
		{
			reference = PackTypeRef.Int64;
			int64 = value;
		}

		public PackValue (ulong value)
		{
			reference = PackTypeRef.UInt64;
			uint64 = value;
		}

		/// <summary>
		/// A float fills only 4 bytes of the payload, so Single values must be read through the
		/// single view, never through int64 or uint64.
		/// </summary>
		public PackValue (float value)
		{
			reference = PackTypeRef.Float;
			single = value;
		}

		public PackValue (double value)
		{
			reference = PackTypeRef.Double;
			@double = value;
		}

		/// <summary>
		/// ToBinary packs the ticks and the Kind into one long; AsDateTime reverses it with
		/// DateTime.FromBinary.
		/// </summary>
		public PackValue (DateTime value)
		{
			reference = PackTypeRef.DateTime;
			int64 = value.ToBinary ();
		}

		/// <summary>
		/// Only the reference is set. A null or zero-length string passed here later reads as
		/// Empty, and a Box is recognised by GetPrimitiveType.
		/// </summary>
		public PackValue (object value)
		{
			reference = value;
		}

		/// <summary>
		/// An empty string is stored as given but reported as Empty by GetPrimitiveType, while
		/// IsText still returns true for it.
		/// </summary>
		public PackValue (string value)
		{
			reference = value;
		}
		#endregion

		#region Parsing.
		/// <summary>
		/// Tries readings in a fixed order: long, then ulong for values above long.MaxValue, then
		/// double, then float, and finally falls back to keeping the text. For example, "42"
		/// becomes Int64, "18446744073709551615" becomes UInt64, "1.5" becomes Double, and "abc"
		/// stays text. A null or "" input yields a value that reports Empty. These TryParse
		/// overloads take no provider, so they use the current culture, including its decimal
		/// separator.
		/// </summary>
		public static PackValue Parse (string value)
		{
			long int64value;
			ulong uint64value;
			float floatvalue;
			double doubleValue;
			if (long.TryParse (value, out int64value)) {
				return new PackValue (int64value);
			} else if (ulong.TryParse (value, out uint64value)) {
				return new PackValue (uint64value);
			} else if (double.TryParse (value, out doubleValue)) {
				return new PackValue (doubleValue);
			} else if (float.TryParse (value, out floatvalue)) {
				return new PackValue (floatvalue);
			}
			return new PackValue (value);
		}
		#endregion

		#region Native conversions.
		public static bool IsNative (object instance)
		{
			if (instance == null) {
				return true;
			}
			// Only the exact runtime type counts: a boxed int is native and a boxed short is not.
			// A null instance counts as native here, unlike a null type in IsNativeType.
			return nativeTypes.ContainsKey (instance.GetType ());
		}

		public static bool IsNativeType (Type objectType)
		{
			if (objectType == null) {
				return false;
			}
			return nativeTypes.ContainsKey (objectType);
		}

		public static bool ToNativeType (Type objectType, out PackValueType valueType)
		{
			// On a miss valueType is set to Empty, so the out value is always assigned and a false
			// result can be ignored safely.
			if (objectType != null && nativeTypes.TryGetValue (objectType, out valueType)) {
				return true;
			}
			valueType = PackValueType.Empty;
			return false;
		}
		#endregion

		#region As.
		public bool AsByte (out byte value)
		{
			// Integer kinds are narrowed by a plain cast that keeps the low 8 bits; an Int32 of
			// 300 gives 44 in an unchecked context. Floating kinds are first rounded half to even:
			// 2.5 gives 2 and 3.5 gives 4. Bool gives 0 or 1. Char and DateTime fall to the
			// default branch and return false.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = 0;
					return false;
				case PackValueType.Bool:
					value = (byte)(uint64 == 0 ? 0 : 1);
					return true;
				case PackValueType.UInt8:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
					value = (byte)uint64;
					return true;
				case PackValueType.Int32:
				case PackValueType.Int64:
					value = (byte)int64;
					return true;
				case PackValueType.Single:
					value = (byte)Math.Round (single);
					return true;
				case PackValueType.Double:
					value = (byte)Math.Round (@double);
					return true;
				case PackValueType.Object:
					{
						// References, text included, are converted by PrimitiveTypeConverter, and
						// its success flag is passed through.
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsByte (out value);
					}
				default:
					value = 0;
					return false;
			}
		}

		public byte AsByte (byte defaultValue)
		{
			byte value;
			// Falls back to defaultValue only when the conversion reports failure, not when the
			// value was truncated.
			if (AsByte (out value)) {
				return value;
			}
			return defaultValue;
		}

		public byte AsByte ()
		{
			byte value;
			// The success flag is ignored, so a failed conversion returns the reader's 0 rather
			// than raising an error.
			AsByte (out value);
			return value;
		}

		public bool AsChar (out char value)
		{
			// Only integer kinds and references convert; Bool, Single, Double and DateTime return
			// false. An Int32 of 65 gives 'A', and larger values keep only their low 16 bits.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = (char)0;
					return false;
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
					value = (char)uint64;
					return true;
				case PackValueType.Int32:
				case PackValueType.Int64:
					value = (char)int64;
					return true;
				case PackValueType.Object:
					{
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsChar (out value);
					}
				default:
					value = (char)0;
					return false;
			}
		}

		public char AsChar (char defaultValue)
		{
			char value;
			if (AsChar (out value)) {
				return value;
			}
			return defaultValue;
		}

		public char AsChar ()
		{
			char value;
			AsChar (out value);
			return value;
		}

		public bool AsBool (out bool value)
		{
			// Any nonzero payload, read through the view that matches the kind, means true. A
			// float or double -0.0 compares equal to 0 and gives false, while NaN gives true.
			// DateTime is not accepted.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = false;
					return false;
				case PackValueType.Bool:
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
					value = (uint64 != 0);
					return true;
				case PackValueType.Int32:
				case PackValueType.Int64:
					value = (int64 != 0);
					return true;
				case PackValueType.Single:
					value = (single != 0);
					return true;
				case PackValueType.Double:
					value = (@double != 0);
					return true;
				case PackValueType.Object:
					{
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsBool (out value);
					}
				default:
					value = false;
					return false;
			}
		}

		public bool AsBool (bool defaultValue)
		{
			bool value;
			if (AsBool (out value)) {
				return value;
			}
			return defaultValue;
		}

		public bool AsBool ()
		{
			bool value;
			AsBool (out value);
			return value;
		}

		public bool AsInt32 (out int value)
		{
			// Values outside the int range keep only their low 32 bits; for example, uint64
			// 4294967297 gives 1. Floating kinds are rounded half to even before the cast.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = 0;
					return false;
				case PackValueType.Bool:
					value = int64 == 0 ? 0 : 1;
					return true;
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
					value = (int)uint64;
					return true;
				case PackValueType.Int32:
				case PackValueType.Int64:
					value = (int)int64;
					return true;
				case PackValueType.Single:
					value = (int)Math.Round (single);
					return true;
				case PackValueType.Double:
					value = (int)Math.Round (@double);
					return true;
				case PackValueType.Object:
					{
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsInt32 (out value);
					}
				default:
					value = 0;
					return false;
			}
		}

		public int AsInt32 (int defaultValue)
		{
			int value;
			if (AsInt32 (out value)) {
				return value;
			}
			return defaultValue;
		}

		public int AsInt32 ()
		{
			int value;
			AsInt32 (out value);
			return value;
		}

		public bool AsUInt32 (out uint value)
		{
			// Negative integers wrap around, so an Int32 of -1 gives 4294967295.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = 0;
					return false;
				case PackValueType.Bool:
					value = (uint)(uint64 == 0 ? 0 : 1);
					return true;
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
					value = (uint)uint64;
					return true;
				case PackValueType.Int32:
				case PackValueType.Int64:
					value = (uint)int64;
					return true;
				case PackValueType.Single:
					value = (uint)Math.Round (single);
					return true;
				case PackValueType.Double:
					value = (uint)Math.Round (@double);
					return true;
				case PackValueType.Object:
					{
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsInt32 (out value);
					}
				default:
					value = 0;
					return false;
			}
		}

		public uint AsUInt32 (uint defaultValue)
		{
			uint value;
			if (AsUInt32 (out value)) {
				return value;
			}
			return defaultValue;
		}

		public uint AsUInt32 ()
		{
			uint value;
			AsUInt32 (out value);
			return value;
		}

		public bool AsInt64 (out long value)
		{
			// UInt64 values above long.MaxValue come back negative through the cast;
			// 18446744073709551615 gives -1. Bool reads uint64 here and int64 elsewhere, and the
			// two views hold the same bits.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = 0;
					return false;
				case PackValueType.Bool:
					value = (uint64 == 0 ? 0 : 1);
					return true;
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
					value = (long)uint64;
					return true;
				case PackValueType.Int32:
				case PackValueType.Int64:
					value = int64;
					return true;
				case PackValueType.Single:
					value = (long)Math.Round (single);
					return true;
				case PackValueType.Double:
					value = (long)Math.Round (@double);
					return true;
				case PackValueType.Object:
					{
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsInt64 (out value);
					}
				default:
					value = 0L;
					return false;
			}
		}

		public long AsInt64 (long defaultValue)
		{
			long value;
			if (AsInt64 (out value)) {
				return value;
			}
			return defaultValue;
		}

		public long AsInt64 ()
		{
			long value;
			AsInt64 (out value);
			return value;
		}

		public bool AsUInt64 (out ulong value)
		{
			// Negative signed values wrap to large unsigned ones, so an Int64 of -1 gives
			// 18446744073709551615.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = 0UL;
					return false;
				case PackValueType.Bool:
					value = (uint64 == 0 ? 0UL : 1UL);
					return true;
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
					value = uint64;
					return true;
				case PackValueType.Int32:
				case PackValueType.Int64:
					value = (ulong)int64;
					return true;
				case PackValueType.Single:
					value = (ulong)Math.Round (single);
					return true;
				case PackValueType.Double:
					value = (ulong)Math.Round (@double);
					return true;
				case PackValueType.Object:
					{
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsUInt64 (out value);
					}
				default:
					value = 0;
					return false;
			}
		}

		public ulong AsUInt64 (ulong defaultValue)
		{
			ulong value;
			if (AsUInt64 (out value)) {
				return value;
			}
			return defaultValue;
		}

		public ulong AsUInt64 ()
		{
			ulong value;
			AsUInt64 (out value);
			return value;
		}
		
		public bool AsFloat (out float value)
		{
			// DateTime is accepted here and yields the raw ToBinary number as a float, not a time
			// span. 64-bit integers beyond float's 24 significant bits lose precision.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = 0f;
					return false;
				case PackValueType.Bool:
					value = (uint64 == 0 ? 0f : 1f);
					return true;
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
				case PackValueType.DateTime:
					value = uint64;
					return true;
				case PackValueType.Int32:
				case PackValueType.Int64:
					value = int64;
					return true;
				case PackValueType.Single:
					value = single;
					return true;
				case PackValueType.Double:
					value = (float)@double;
					return true;
				case PackValueType.Object:
					{
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsFloat (out value);
					}
				default:
					value = 0f;
					return false;
			}
		}

		public float AsFloat (float defaultValue)
		{
			float value;
			if (AsFloat (out value)) {
				return value;
			}
			return defaultValue;
		}

		public float AsFloat ()
		{
			float value;
			AsFloat (out value);
			return value;
		}
		
		public bool AsDouble (out double value)
		{
			// Same kinds as AsFloat. Integers above 2^53 are rounded to the nearest double, and
			// DateTime again gives its raw ToBinary number.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = 0d;
					return false;
				case PackValueType.Bool:
					value = (uint64 == 0 ? 0d : 1d);
					return true;
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
				case PackValueType.DateTime:
					value = uint64;
					return true;
				case PackValueType.Int32:
				case PackValueType.Int64:
					value = int64;
					return true;
				case PackValueType.Single:
					value = single;
					return true;
				case PackValueType.Double:
					value = @double;
					return true;
				case PackValueType.Object:
					{
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsDouble (out value);
					}
				default:
					value = 0d;
					return false;
			}
		}

		public double AsDouble (double defaultValue)
		{
			double value;
			if (AsDouble (out value)) {
				return value;
			}
			return defaultValue;
		}

		public double AsDouble ()
		{
			double value;
			AsDouble (out value);
			return value;
		}

		/// <summary>
		/// Only DateTime and the 64-bit kinds are read as DateTime. Their slot is treated as a
		/// ToBinary encoding.
		/// </summary>
		public bool AsDateTime (out DateTime value)
		{
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					value = default(DateTime);
					return false;
				case PackValueType.Int64:
				case PackValueType.UInt64:
				case PackValueType.DateTime:
					// A plain long such as 0 is decoded too; 0 gives DateTime.MinValue with an
					// unspecified Kind.
					value = DateTime.FromBinary (int64);
					return true;
				case PackValueType.Object:
					{
						var converter = new PrimitiveTypeConverter (reference);
						return converter.AsDateTime (out value);
					}
				default:
					value = default(DateTime);
					return false;
			}
		}

		public DateTime AsDateTime (DateTime defaultValue)
		{
			DateTime value;
			if (AsDateTime (out value)) {
				return value;
			}
			return defaultValue;
		}

		public DateTime AsDateTime ()
		{
			DateTime value;
			AsDateTime (out value);
			return value;
		}

		public static PackValue Object (object value)
		{
			// Stores the object as a reference without unpacking, unlike Generic(object), which
			// moves listed primitive types into the payload.
			return new PackValue (value);
		}

		public object AsObject ()
		{
			// Boxes primitives through the matching typed reader. Object returns the stored
			// reference itself, and Empty gives null.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					return null;
				case PackValueType.Bool:
					return AsBool ();
				case PackValueType.UInt8:
					return AsByte ();
				case PackValueType.Char:
					return AsChar ();
				case PackValueType.Int32:
					return AsInt32 ();
				case PackValueType.UInt32:
					return AsUInt32 ();
				case PackValueType.Int64:
					return AsInt64 ();
				case PackValueType.UInt64:
					return AsUInt64 ();
				case PackValueType.Single:
					return single;
				case PackValueType.Double:
					return @double;
				case PackValueType.Object:
					return reference;
				default:
					return null;
			}
		}
		
		public BRARIMEX.Serialization.IPackObject AsPackObject ()
		{
			// A plain as-cast of the reference, so primitives and references that are not
			// IPackObject give null instead of throwing.
			return reference as BRARIMEX.Serialization.IPackObject;
		}

		public string AsText ()
		{
			// Bool is written as lowercase "true"/"false", unlike ToString, which uses bool's
			// "True"/"False". Numbers use the current culture. A stored string is returned as it
			// is; any other reference goes through its own ToString.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					return null;
				case PackValueType.Bool:
					return AsBool () ? "true" : "false";
				case PackValueType.UInt8:
					return AsByte ().ToString ();
				case PackValueType.Char:
					return AsChar ().ToString ();
				case PackValueType.Int32:
					return AsInt32 ().ToString ();
				case PackValueType.UInt32:
					return AsUInt32 ().ToString ();
				case PackValueType.Int64:
					return AsInt64 ().ToString ();
				case PackValueType.UInt64:
					return AsUInt64 ().ToString ();
				case PackValueType.Single:
					return single.ToString ();
				case PackValueType.Double:
					return @double.ToString ();
				case PackValueType.DateTime:
					return AsDateTime ().ToString ();
				case PackValueType.Object:
					return (reference as string) ?? reference.ToString ();
				default:
					return null;
			}
		}

		public string AsText (IFormatProvider provider)
		{
			// Passes provider to each primitive's ToString, while Bool ignores it. An IFormattable
			// reference gets a null format, meaning its general format, and other references fall
			// back to plain ToString.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					return null;
				case PackValueType.Bool:
					return AsBool () ? "true" : "false";
				case PackValueType.UInt8:
					return AsByte ().ToString (provider);
				case PackValueType.Char:
					return AsChar ().ToString (provider);
				case PackValueType.Int32:
					return AsInt32 ().ToString (provider);
				case PackValueType.UInt32:
					return AsUInt32 ().ToString (provider);
				case PackValueType.Int64:
					return AsInt64 ().ToString (provider);
				case PackValueType.UInt64:
					return AsUInt64 ().ToString (provider);
				case PackValueType.Single:
					return single.ToString (provider);
				case PackValueType.Double:
					return @double.ToString (provider);
				case PackValueType.DateTime:
					return AsDateTime ().ToString (provider);
				case PackValueType.Object:
					{
						var formattable = reference as IFormattable;
						if (formattable != null) {
							return formattable.ToString (null, provider);
						}
					}
					return reference.ToString ();
				default:
					return null;
			}
		}

		public string AsText (string format)
		{
			// char.ToString has no format overload, so Char ignores the format. An invalid numeric
			// format string makes the number's ToString throw FormatException.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					return null;
				case PackValueType.Bool:
					return AsBool () ? "true" : "false";
				case PackValueType.UInt8:
					return AsByte ().ToString (format);
				case PackValueType.Char:
					return AsChar ().ToString ();
				case PackValueType.Int32:
					return AsInt32 ().ToString (format);
				case PackValueType.UInt32:
					return AsUInt32 ().ToString (format);
				case PackValueType.Int64:
					return AsInt64 ().ToString (format);
				case PackValueType.UInt64:
					return AsUInt64 ().ToString (format);
				case PackValueType.Single:
					return single.ToString (format);
				case PackValueType.Double:
					return @double.ToString (format);
				case PackValueType.DateTime:
					return AsDateTime ().ToString (format);
				case PackValueType.Object:
					{
						var formattable = reference as IFormattable;
						if (formattable != null) {
							return formattable.ToString (format, null);
						}
					}
					return reference.ToString ();
				default:
					return null;
			}
		}

		public string AsText (string format, IFormatProvider provider)
		{
			// Combines both: the format and provider reach every numeric kind and DateTime, Char
			// uses only the provider, and Bool uses neither.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					return null;
				case PackValueType.Bool:
					return AsBool () ? "true" : "false";
				case PackValueType.UInt8:
					return AsByte ().ToString (format, provider);
				case PackValueType.Char:
					return AsChar ().ToString (provider);
				case PackValueType.Int32:
					return AsInt32 ().ToString (format, provider);
				case PackValueType.UInt32:
					return AsUInt32 ().ToString (format, provider);
				case PackValueType.Int64:
					return AsInt64 ().ToString (format, provider);
				case PackValueType.UInt64:
					return AsUInt64 ().ToString (format, provider);
				case PackValueType.Single:
					return single.ToString (format, provider);
				case PackValueType.Double:
					return @double.ToString (format, provider);
				case PackValueType.DateTime:
					return AsDateTime ().ToString (format, provider);
				case PackValueType.Object:
					{
						var formattable = reference as IFormattable;
						if (formattable != null) {
							return formattable.ToString (format, provider);
						}
					}
					return reference.ToString ();
				default:
					return null;
			}
		}

		public bool AsEnum<T> (out T value) 
			where T : struct, IComparable, IFormattable, IConvertible
		{
			// Kinds without a case here, such as Char and Double, throw
			// ArgumentOutOfRangeException instead of returning false.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
				case PackValueType.Bool:
				case PackValueType.Single:
				case PackValueType.DateTime:
					value = default(T);
					return false;
				case PackValueType.UInt8:
				case PackValueType.Int32:
				case PackValueType.UInt32:
				case PackValueType.Int64:
				case PackValueType.UInt64:
					{
						try {
							// The signed 64-bit view is passed to Enum.ToObject, which also
							// accepts numbers that name no member. For example, 7 succeeds for an
							// enum whose members are 0 and 1.
							value = (T)Enum.ToObject (typeof (T), int64);
							return true;
						} catch {
							value = default(T);
							return false;
						}
					}
				case PackValueType.Object:
					if (reference is string) {
						try {
							// Parsing ignores case, so "red" matches a member Red. Enum.Parse also
							// accepts a numeric string such as "2". Any exception is caught and
							// reported as false.
							value = (T)Enum.Parse (typeof (T), reference as string, true);
							return true;
						} catch {
							value = default(T);
							return false;
						}
					} else {
						try {
							// Enum.ToObject accepts boxed integral or enum values. Other reference
							// types throw, and the exception is caught here as a false result.
							value = (T)Enum.ToObject (typeof (T), reference);
							return true;
						} catch {
							value = default(T);
							return false;
						}
					}
				default:
					throw new ArgumentOutOfRangeException ();
			}
		}

		public T AsEnum<T> (T defaultValue) 
			where T : struct, IComparable, IFormattable, IConvertible
		{
			T value;
			// Falls back to defaultValue whenever AsEnum reports failure, including failed text
			// parses.
			if (AsEnum (out value)) {
				return value;
			}
			return defaultValue;
		}

		public T AsEnum<T> () 
			where T : struct, IComparable, IFormattable, IConvertible
		{
			T value;
			// The success flag is ignored, so a failed conversion returns default(T), the enum's
			// zero value.
			AsEnum (out value);
			return value;
		}
		#endregion

		//! Construct a pack value from an object that can be a primitive object, other values are stored as a reference.
		public static PackValue Generic (object value)
		{
			// Null gives an empty value. A boxed value whose exact type is listed is unpacked into
			// the payload: a boxed int 5 becomes Int32 with int64 = 5. An unlisted type, such as a
			// boxed short, is stored as a reference.
			if (value == null) {
				return new PackValue ();
			}
			var valueType = value.GetType ();
			PackValueType nativeType;
			if (!nativeTypes.TryGetValue (valueType, out nativeType)) {
				nativeType = PackValueType.Object;
			}
			switch (nativeType) {
				case PackValueType.Empty:
					return Empty;
				case PackValueType.Bool:
					return new PackValue ((bool)value);
				case PackValueType.UInt8:
					return new PackValue ((byte)value);
				case PackValueType.Char:
					return new PackValue ((char)value);
				case PackValueType.Int32:
					return new PackValue ((int)value);
				case PackValueType.UInt32:
					return new PackValue ((uint)value);
				case PackValueType.Int64:
					return new PackValue ((long)value);
				case PackValueType.UInt64:
					return new PackValue ((ulong)value);
				case PackValueType.Single:
					return new PackValue ((float)value);
				case PackValueType.Double:
					return new PackValue ((double)value);
				case PackValueType.DateTime:
					return new PackValue ((DateTime)value);
				case PackValueType.Object:
					if (value is string) {
						return new PackValue (value as string);
					}
					return new PackValue (value);
			}
			throw new ArgumentOutOfRangeException ("value", value, "Unable to convert value: " + value);
		}

		/// <summary>
		/// Reinterprets one generic value as the other, so a T known to be a given primitive can be
		/// read as that primitive without boxing. It is only correct when IN and OUT are the same
		/// type, as in the callers after a nativeTypes lookup.
		/// </summary>
		struct Identity<IN, OUT>
		{
			public IN vIN;
			public OUT vOUT;
			/// <summary>
			/// As&lt;T&gt; uses this constructor to turn a concrete primitive into T.
			/// Generic&lt;T&gt; uses the other one to turn T into the concrete primitive.
			/// </summary>
			public Identity (IN vIN)
			{
				vOUT = System.Runtime.CompilerServices.Unsafe.As<IN, OUT> (ref vIN);
				this.vIN = vIN;
			}
			public Identity (OUT vOUT)
			{
				vIN = System.Runtime.CompilerServices.Unsafe.As<OUT, IN> (ref vOUT);
				this.vOUT = vOUT;
			}
		}

		private static class V<T> where T : struct
		{
			[ThreadStatic]
			public static T value;
		}
		
		//! Construct a pack value from a typed value that can be a primitive object, other value types are boxed and reference types are stored as a reference.
		public static PackValue Generic <T> (T value)
		{
			// Dispatches on the static type T. Reference types, strings included, are stored as
			// the reference. Unlisted value types, such as int? or a user struct, are wrapped with
			// Box<T>.Get so that As<T> can later match them. Listed primitives are reinterpreted
			// from T without boxing. Because of this, Generic<object>(5) stores the boxed int as a
			// reference, while Generic((object)5) yields Int32.
			Type valueType = typeof (T);
			if (!valueType.IsValueType) {
				return new PackValue (value);
			}
			PackValueType nativeType;
			if (!nativeTypes.TryGetValue (valueType, out nativeType)) {
				return new PackValue (Box<T>.Get (value));
			}
			switch (nativeType) {
				case PackValueType.Bool:
					return new PackValue (new Identity<bool, T> (value).vIN);
				case PackValueType.UInt8:
					return new PackValue (new Identity<byte, T> (value).vIN);
				case PackValueType.Char:
					return new PackValue (new Identity<char, T> (value).vIN);
				case PackValueType.Int32:
					return new PackValue (new Identity<int, T> (value).vIN);
				case PackValueType.UInt32:
					return new PackValue (new Identity<uint, T> (value).vIN);
				case PackValueType.Int64:
					return new PackValue (new Identity<long, T> (value).vIN);
				case PackValueType.UInt64:
					return new PackValue (new Identity<ulong, T> (value).vIN);
				case PackValueType.Single:
					return new PackValue (new Identity<float, T> (value).vIN);
				case PackValueType.Double:
					return new PackValue (new Identity<double, T> (value).vIN);
				case PackValueType.DateTime:
					return new PackValue (new Identity<DateTime, T> (value).vIN);
				default:
					throw new ArgumentOutOfRangeException ("conversionType", nativeType, "Unknown native type: " + nativeType);
			}
		}

		//! Read the value as a pack value of a designated type.
		public bool As (Type objectType, out PackValue value)
		{
			// Builds a new value of the target's kind through the matching As* reader; a Double
			// 2.6 with typeof(int) becomes Int32 3. An empty value or a null type fails at once
			// and leaves value as Empty.
			value = Empty;
			if (IsEmpty || objectType == null) {
				return false;
			}
			PackValueType nativeType;
			if (ToNativeType (objectType, out nativeType)) {
				switch (nativeType) {
					case PackValueType.Bool: { bool v; if (!AsBool (out v)) return false; value = new PackValue (v); return true; }
					case PackValueType.UInt8: { byte v; if (!AsByte (out v)) return false; value = new PackValue (v); return true; }
					case PackValueType.Char: { char v; if (!AsChar (out v)) return false; value = new PackValue (v); return true; }
					case PackValueType.Int32: { int v; if (!AsInt32 (out v)) return false; value = new PackValue (v); return true; }
					case PackValueType.UInt32: { uint v; if (!AsUInt32 (out v)) return false; value = new PackValue (v); return true; }
					case PackValueType.Int64: { long v; if (!AsInt64 (out v)) return false; value = new PackValue (v); return true; }
					case PackValueType.UInt64: { ulong v; if (!AsUInt64 (out v)) return false; value = new PackValue (v); return true; }
					case PackValueType.Single: { float v; if (!AsFloat (out v)) return false; value = new PackValue (v); return true; }
					case PackValueType.Double: { double v; if (!AsDouble (out v)) return false; value = new PackValue (v); return true; }
					case PackValueType.DateTime: { DateTime v; if (!AsDateTime (out v)) return false; value = new PackValue (v); return true; }
				}
			}
			// Text and other references pass only when they already are of the designated type.
			if (reference != null && objectType.IsInstanceOfType (reference)) {
				// For typeof(object) this test passes for any non-empty value, primitives
				// included, because their reference slot holds a tag object. A string target never
				// matches a switch case, since string maps to Object, so it is decided here.
				value = this;
				return true;
			}
			return false;
		}

		//! Read the value into a designated object type.
		public bool As (Type objectType, out object value)
		{
			PackValue temporary;
			// Converts first, then boxes with AsObject, so typeof(long) on an Int32 of 7 yields a
			// boxed long 7.
			if (As (objectType, out temporary)) {
				value = temporary.AsObject ();
				return true;
			}
			value = null;
			return false;
		}
		
		//! Read the value into a designated type.
		public bool As <T> (out T value)
		{
			// An empty value fails before any lookup, so As<string> on "" returns false with a
			// null result.
			if (IsEmpty) {
				value = default(T);
				return false;
			}
			Type valueType = typeof (T);
			PackValueType nativeType;
			// Listed types are converted by the matching reader and reinterpreted into T. A failed
			// reader breaks out to the reference checks below, and those fail for primitives
			// because their reference is a tag, not a T.
			if (nativeTypes.TryGetValue (valueType, out nativeType)) {
				switch (nativeType) {
					case PackValueType.Bool:
						{
							bool temporary;
							if (AsBool (out temporary)) {
								value = new Identity<bool, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.UInt8:
						{
							byte temporary;
							if (AsByte (out temporary)) {
								value = new Identity<byte, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.Char:
						{
							char temporary;
							if (AsChar (out temporary)) {
								value = new Identity<char, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.Int32:
						{
							int temporary;
							if (AsInt32 (out temporary)) {
								value = new Identity<int, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.UInt32:
						{
							uint temporary;
							if (AsUInt32 (out temporary)) {
								value = new Identity<uint, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.Int64:
						{
							long temporary;
							if (AsInt64 (out temporary)) {
								value = new Identity<long, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.UInt64:
						{
							ulong temporary;
							if (AsUInt64 (out temporary)) {
								value = new Identity<ulong, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.Single:
						{
							float temporary;
							if (AsFloat (out temporary)) {
								value = new Identity<float, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.Double:
						{
							double temporary;
							if (AsDouble (out temporary)) {
								value = new Identity<double, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.DateTime:
						{
							DateTime temporary;
							if (AsDateTime (out temporary)) {
								value = new Identity<DateTime, T> (temporary).vOUT;
								return true;
							}
						}
						break;
					case PackValueType.Object:
						// string is the only listed type mapped to Object, so here T is string.
						// Any non-empty value then succeeds with its AsText form; an Int32 of 42
						// gives "42".
						value = (T)(object)AsText ();
						return true;
					default:
						throw new ArgumentOutOfRangeException ("valueType", valueType, "Unknown native type!");
				}
			}
			if (valueType.IsValueType) {
				// This condition checks values set via "Generic" function:
				var box = reference as Box<T>;
				// A Box<T> matches only when T is exactly the boxed type, so a value made by
				// Generic<int?> is read back by As<int?> and not by As<int>.
				if (box != null) {
					value = box.value;
					return true;
				}
			}
			// Handles reference types and objects stored through the object constructor. If the
			// type test fails, value is left at default(T).
			if (reference is T) {
				value = (T)reference;
				return true;
			}
			value = default(T);
			return false;
		}

		#region IPackReadOnly
		//! Number of children elements if available. In case of any primitive type - 0.
		public int ElementsCount {
			get {
				// ICollection is checked before IPackReadOnly, so an object that implements both
				// reports the ICollection count. Strings are neither and give 0.
				if (reference == null) {
					return 0;
				}
				var collection = reference as ICollection;
				if (collection != null) {
					return collection.Count;
				}
				var readOnly = reference as IPackReadOnly;
				if (readOnly != null) {
					return readOnly.Count;
				}
				return 0;
			}
		}
		
		//! Enumerate child items if it is possible.
		public PackValueEnumerator GetEnumerator ()
		{
			return PackValueEnumerator.Get (this);
		}
		#endregion
		#region Properties.
		//! True if there is no value data.
		public bool IsEmpty {
			get {
				// True for a null reference and for a zero-length string, because GetPrimitiveType
				// maps both to Empty.
				return GetPrimitiveType () == PackValueType.Empty;
			}
		}

		//! True if stored value is not empty.
		public bool HasValue {
			get {
				return GetPrimitiveType () != PackValueType.Empty;
			}
		}

		//! True if value is an object.
		public bool IsObject {
			get {
				// Non-empty text counts as an object, since strings have the Object kind.
				switch (GetPrimitiveType ()) {
					case PackValueType.Empty:
					case PackValueType.Bool:
					case PackValueType.UInt8:
					case PackValueType.Char:
					case PackValueType.Int32:
					case PackValueType.UInt32:
					case PackValueType.Int64:
					case PackValueType.UInt64:
					case PackValueType.Single:
					case PackValueType.Double:
					case PackValueType.DateTime:
						return false;
					case PackValueType.Object:
						return true;
					default:
						throw new ArgumentOutOfRangeException ();
				}
			}
		}

		//! True if value is a text value.
		public bool IsText {
			get {
				// Checks the reference directly, so a zero-length string is text even though
				// IsEmpty is also true for it.
				return reference is string;
			}
		}
		
		//! True if value is an integer value.
		public bool IsInt {
			get {
				// Bool and Char count as integers here. DateTime and references do not, even a
				// string that holds digits.
				switch (GetPrimitiveType ()) {
					case PackValueType.Bool:
					case PackValueType.UInt8:
					case PackValueType.Char:
					case PackValueType.Int32:
					case PackValueType.UInt32:
					case PackValueType.Int64:
					case PackValueType.UInt64:
						return true;
					default:
						return false;
				}
			}
		}
		
		//! True if value is a fractional value.
		public bool IsFractional {
			get {
				switch (GetPrimitiveType ()) {
					case PackValueType.Single:
					case PackValueType.Double:
						return true;
					default:
						return false;
				}
			}
		}

		//! True if value is native.
		public bool IsValueType {
			get {
				// A Box wrapping an unlisted value type reports Object and therefore returns
				// false, although it holds a value type.
				switch (GetPrimitiveType ()) {
					case PackValueType.Empty:
					case PackValueType.Object:
						return false;
					case PackValueType.Bool:
					case PackValueType.UInt8:
					case PackValueType.Char:
					case PackValueType.Int32:
					case PackValueType.UInt32:
					case PackValueType.Int64:
					case PackValueType.UInt64:
					case PackValueType.Single:
					case PackValueType.Double:
					case PackValueType.DateTime:
						return true;
					default:
						throw new ArgumentOutOfRangeException ();
				}
			}
		}

		//! True only if value is a type of IList.
		public bool IsList {
			get {
				// Arrays implement IList, so this is also true wherever IsArray is.
				return reference is IList;
			}
		}

		//! True only if value is an array.
		public bool IsArray {
			get {
				return reference is Array;
			}
		}

		//! True if value is a type of ICollection.
		public bool IsCollection {
			get {
				return reference is ICollection;
			}
		}

		//! Index only works if value is a typeof IList.
		public object this [int index] {
			get {
				// A reference that is not an IList yields a null list and a
				// NullReferenceException. An out-of-range index throws from the list itself.
				var list = reference as IList;
				return list [index];
			}
			set {
				var list = reference as IList;
				list [index] = value;
			}
		}
		#endregion
		
		#region Public helpers.
		public PackValueType GetPrimitiveType ()
		{
			// The kind comes from the reference slot alone, checked in a fixed order. Null is
			// Empty, a PackTypeRef tag carries a primitive kind, and a Box reports the kind of its
			// wrapped type or Object. Any other IConvertible reference is mapped by its TypeCode.
			if (reference == null) {
				return PackValueType.Empty;
			}
			var typeRef = reference as PackTypeRef;
			if (typeRef != null) {
				return typeRef.type;
			}
			var box = reference as Box;
			if (box != null) {
				PackValueType nativeType;
				if (nativeTypes.TryGetValue (box.GetValueType (), out nativeType)) {
					return nativeType;
				} else {
					return PackValueType.Object;
				}
			}
			var convertable = reference as IConvertible;
			if (convertable == null) {
				return PackValueType.Object;
			}
			switch (convertable.GetTypeCode ()) {
				case TypeCode.Empty:
					return PackValueType.Empty;
				case TypeCode.Object:
					return PackValueType.Object;
				case TypeCode.String:
					// A zero-length string counts as Empty, while "a" counts as Object.
					return (convertable as string).Length > 0 ? PackValueType.Object : PackValueType.Empty;
				case TypeCode.Boolean:
					return PackValueType.Bool;
				case TypeCode.Char:
					return PackValueType.Char;
				case TypeCode.Byte:
					return PackValueType.UInt8;
				case TypeCode.Int32:
					return PackValueType.Int32;
				case TypeCode.UInt32:
					return PackValueType.UInt32;
				case TypeCode.Int64:
					return PackValueType.Int64;
				case TypeCode.UInt64:
					return PackValueType.UInt64;
				case TypeCode.Single:
					return PackValueType.Single;
				case TypeCode.Double:
					return PackValueType.Double;
				case TypeCode.DateTime:
					return PackValueType.DateTime;
				// TypeCodes without a case, such as Int16, Decimal or DBNull, are treated as
				// Object.
				default:
					return PackValueType.Object;
			}
		}

		public override int GetHashCode ()
		{
			// Each kind hashes the view it was written through. Int64 folds its halves with XOR,
			// so 4294967297 hashes to 1 ^ 1 = 0, and an Int32 of -1 hashes to -1 from its
			// sign-extended slot.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					return 0;
				case PackValueType.Bool:
					return int64 == 0 ? 0 : 1;
				case PackValueType.UInt8:
				case PackValueType.Char:
					return (int)uint64;
				case PackValueType.Int32:
					return (int)int64;
				case PackValueType.UInt32:
					return (int)uint64;
				case PackValueType.Int64:
					return (int)int64 ^ (int)(int64 >> 32);
				case PackValueType.UInt64:
					return (int)uint64 ^ (int)(uint64 >> 32);
				case PackValueType.Single:
					return single.GetHashCode ();
				case PackValueType.Double:
					return @double.GetHashCode ();
				case PackValueType.Object:
					return reference.GetHashCode ();
				default:
					throw new NotSupportedException ("Type is not supported: " + GetPrimitiveType ());
			}
		}

		//! Writes value data to TextWriter.
		public int WriteTo (ITextWriter writer)
		{
			// UInt8 is widened to int and Single to double before writing. Empty writes nothing
			// and returns 0. A reference is written as its text, with strings passed unchanged.
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					return 0;
				case PackValueType.Bool:
					return writer.Write (AsBool ());
				case PackValueType.UInt8:
					return writer.Write ((int)AsByte ());
				case PackValueType.Char:
					return writer.Write (AsChar ());
				case PackValueType.Int32:
					return writer.Write (AsInt32 ());
				case PackValueType.UInt32:
					return writer.Write (AsUInt32 ());
				case PackValueType.Int64:
					return writer.Write (AsInt64 ());
				case PackValueType.UInt64:
					return writer.Write (AsUInt64 ());
				case PackValueType.Single:
					return writer.Write ((double)AsFloat ());
				case PackValueType.Double:
					return writer.Write (AsDouble ());
				case PackValueType.Object:
					return writer.Write (reference as string ?? reference.ToString ());
				default:
					throw new ArgumentOutOfRangeException ("type", GetPrimitiveType (), "Can't write value of that type!");
			}
		}

		public void Free ()
		{
			// Only a Box reference is disposed; primitives and other references are left
			// untouched. Struct copies share the same Box object, so Free acts on the box that
			// every copy refers to.
			var box = reference as Box;
			if (box != null) {
				box.Dispose ();
			}
		}

		public override string ToString ()
		{
			// Unlike AsText, Bool prints "True"/"False", integers are read straight from the
			// 64-bit views, and references get an "(object):" prefix, as in "(object):abc". An
			// empty value prints "(null)".
			switch (GetPrimitiveType ()) {
				case PackValueType.Empty:
					return "(null)";
				case PackValueType.Bool:
					return AsBool ().ToString ();
				case PackValueType.Char:
					return AsChar ().ToString ();
				case PackValueType.UInt8:
				case PackValueType.UInt32:
				case PackValueType.UInt64:
					return uint64.ToString ();
				case PackValueType.Int32:
				case PackValueType.Int64:
					return int64.ToString ();
				case PackValueType.Single:
					return single.ToString ();
				case PackValueType.Double:
					return @double.ToString ();
				case PackValueType.Object:
					return "(object):" + reference;
				default:
					return "(" + GetPrimitiveType () + "):" + AsObject ();
			}
		}
		#endregion
		
		#region Equality.
		public bool Equals (string value)
		{
			// A null reference equals only a null string. Otherwise the reference is read as a
			// string, and a non-string reads as null. The two are compared with string.Equals,
			// which is ordinal and case-sensitive.
			if (reference == null) {
				return value == null;
			}
			return string.Equals (value, reference as string);
		}

		public bool Equals (string value, StringComparison comparison)
		{
			// Same as above, but with a caller-chosen comparison, so "abc" equals "ABC" under
			// OrdinalIgnoreCase.
			if (reference == null) {
				return value == null;
			}
			return string.Equals (value, reference as string, comparison);
		}

		string InvalidTypeAs (Type type)
		{
			// Builds a message from the current kind and the target type, such as "Can't convert
			// Double to System.Int32 type!".
			return string.Format ("Can't convert {0} to {1} type!", GetPrimitiveType (), type);
		}

		string InvalidTypeAs (string type)
		{
			return string.Format ("Can't convert {0} to {1} type!", GetPrimitiveType (), type);
		}
		#endregion

		#region Cast Operators.
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (byte value)
		{
			// Lets byte values be assigned to a PackValue directly. The other primitive types
			// below follow the same pattern.
			return new PackValue (value);
		}
		
		public static explicit operator byte (PackValue x)
		{
			byte value;
			// The success flag is ignored, so casting a text or empty value gives 0 rather than
			// throwing.
			x.AsByte (out value);
			return value;
		}
		
		public static explicit operator byte? (PackValue x)
		{
			byte value;
			// Lets callers tell failure apart from zero: the result is null whenever AsByte
			// reports false.
			if (x.AsByte (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator byte? (PackValue? x)
		{
			// A missing PackValue and a failed conversion both yield null.
			if (!x.HasValue) {
				return null;
			}
			byte value;
			if (x.Value.AsByte (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (char value)
		{
			return new PackValue (value);
		}
		
		public static explicit operator char (PackValue x)
		{
			char value;
			// Out-of-range integers keep their low 16 bits, and kinds AsChar rejects give '\0'.
			x.AsChar (out value);
			return value;
		}
		
		public static explicit operator char? (PackValue x)
		{
			char value;
			if (x.AsChar (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator char? (PackValue? x)
		{
			if (!x.HasValue) {
				return null;
			}
			char value;
			if (x.Value.AsChar (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (bool value)
		{
			return new PackValue (value);
		}
		
		public static explicit operator bool (PackValue x)
		{
			bool value;
			// Any nonzero number gives true, so (bool) of an Int32 of 7 is true; rejected kinds
			// give false.
			x.AsBool (out value);
			return value;
		}
		
		public static explicit operator bool? (PackValue x)
		{
			bool value;
			if (x.AsBool (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator bool? (PackValue? x)
		{
			if (!x.HasValue) {
				return null;
			}
			bool value;
			if (x.Value.AsBool (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (int value)
		{
			return new PackValue (value);
		}
		
		public static explicit operator int (PackValue x)
		{
			int value;
			// Floating values round half to even, so (int) of a Double 2.5 gives 2.
			x.AsInt32 (out value);
			return value;
		}
		
		public static explicit operator int? (PackValue x)
		{
			int value;
			if (x.AsInt32 (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator int? (PackValue? x)
		{
			if (!x.HasValue) {
				return null;
			}
			int value;
			if (x.Value.AsInt32 (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (uint value)
		{
			return new PackValue (value);
		}
		
		public static explicit operator uint (PackValue x)
		{
			uint value;
			// Negative values wrap, so (uint) of an Int32 of -1 gives 4294967295.
			x.AsUInt32 (out value);
			return value;
		}
		
		public static explicit operator uint? (PackValue x)
		{
			uint value;
			if (x.AsUInt32 (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator uint? (PackValue? x)
		{
			if (!x.HasValue) {
				return null;
			}
			uint value;
			if (x.Value.AsUInt32 (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (long value)
		{
			return new PackValue (value);
		}
		
		public static explicit operator long (PackValue x)
		{
			long value;
			x.AsInt64 (out value);
			return value;
		}
		
		public static explicit operator long? (PackValue x)
		{
			long value;
			if (x.AsInt64 (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator long? (PackValue? x)
		{
			if (!x.HasValue) {
				return null;
			}
			long value;
			if (x.Value.AsInt64 (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (ulong value)
		{
			return new PackValue (value);
		}
		
		public static explicit operator ulong (PackValue x)
		{
			ulong value;
			x.AsUInt64 (out value);
			return value;
		}
		
		public static explicit operator ulong? (PackValue x)
		{
			ulong value;
			if (x.AsUInt64 (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator ulong? (PackValue? x)
		{
			if (!x.HasValue) {
				return null;
			}
			ulong value;
			if (x.Value.AsUInt64 (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (float value)
		{
			return new PackValue (value);
		}
		
		public static explicit operator float (PackValue x)
		{
			float value;
			// DateTime converts here to its raw ToBinary number, not to a time quantity.
			x.AsFloat (out value);
			return value;
		}
		
		public static explicit operator float? (PackValue x)
		{
			float value;
			if (x.AsFloat (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator float? (PackValue? x)
		{
			if (!x.HasValue) {
				return null;
			}
			float value;
			if (x.Value.AsFloat (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (double value)
		{
			return new PackValue (value);
		}
		
		public static explicit operator double (PackValue x)
		{
			double value;
			x.AsDouble (out value);
			return value;
		}
		
		public static explicit operator double? (PackValue x)
		{
			double value;
			if (x.AsDouble (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator double? (PackValue? x)
		{
			if (!x.HasValue) {
				return null;
			}
			double value;
			if (x.Value.AsDouble (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (DateTime value)
		{
			return new PackValue (value);
		}
		
		public static explicit operator DateTime (PackValue x)
		{
			DateTime value;
			// A failed conversion gives default(DateTime), which is DateTime.MinValue.
			x.AsDateTime (out value);
			return value;
		}
		
		public static explicit operator DateTime? (PackValue x)
		{
			DateTime value;
			if (x.AsDateTime (out value)) {
				return value;
			}
			return null;
		}
		
		public static explicit operator DateTime? (PackValue? x)
		{
			if (!x.HasValue) {
				return null;
			}
			DateTime value;
			if (x.Value.AsDateTime (out value)) {
				return value;
			}
			return null;
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (PackValue[] value)
		{
			// Stores the array itself as the reference, so IsArray and IsList are true and
			// ElementsCount is its length.
			return new PackValue (value);
		}
		
		//! Easy implicit conversion to PackValue.
		public static implicit operator PackValue (string value)
		{
			// A null or zero-length string gives a value that reports Empty.
			return new PackValue (value);
		}
		#endregion
	}
}
