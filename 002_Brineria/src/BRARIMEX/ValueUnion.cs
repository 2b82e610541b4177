/*
 * Stores one number of 32 bits or fewer in four bytes, with every field at offset 0. Writing one
 * field overwrites the others, and reading a different field reinterprets the same bits rather
 * than converting the value. Create, TryParse and the implicit conversions start from a zeroed
 * union and write one field. Nothing records which field was written, so callers must read back
 * the one they meant.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace BRARIMEX
{
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct ValueUnion
    {
        [FieldOffset(0)]
        public byte Byte;
        [FieldOffset(0)]
        public sbyte SByte;
        [FieldOffset(0)]
        public ushort UInt16;
        [FieldOffset(0)]
        public short Int16;
        [FieldOffset(0)]
        public uint UInt32;
        [FieldOffset(0)]
        public int Int32;
        [FieldOffset(0)]
        public float Float;

        /// <summary>
        /// Unboxes the supported types. Anything else, including null, long and double, returns
        /// null. Narrower types leave the untouched bytes zero, and Int16 = -1 reads back as UInt16
        /// 65535.
        /// </summary>
        public static ValueUnion? Create(object value)
        {
            ValueUnion union;
            union = default(ValueUnion);

            if (value is int)
            {
                union.Int32 = (int)value;
            }
            else if (value is float)
            {
                union.Float = (float)value;
            }
            else if (value is short)
            {
                union.Int16 = (short)value;
            }
            else if (value is byte)
            {
                union.Byte = (byte)value;
            }
            else if (value is uint)
            {
                union.UInt32 = (uint)value;
            }
            else if (value is ushort)
            {
                union.UInt16 = (ushort)value;
            }
            else if (value is sbyte)
            {
                union.SByte = (sbyte)value;
            }
            else
            {
                return null;
            }

            return union;
        }

        public static bool TryParse(string text, out ValueUnion result)
        {
            result = default(ValueUnion);

            // Tries int, then uint, then float, with the current culture, and records no tag of
            // which one succeeded. "3000000000" overflows int and is stored as a uint; only text
            // that is no whole number is stored as float bits. Each failed TryParse writes 0, so a
            // failure leaves the union zero.
            return (Int32.TryParse(text, out result.Int32)
                || UInt32.TryParse(text, out result.UInt32)
                || Single.TryParse(text, out result.Float));
        }

        /// <summary>
        /// Returns null where TryParse fails, instead of the zeroed union.
        /// </summary>
        public static ValueUnion? Parse(string text)
        {
            ValueUnion result;

            if (TryParse(text, out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Prints the Int32 view with the invariant culture whatever was stored. A union made from
        /// 1.0f prints 1065353216, its IEEE 754 bit pattern.
        /// </summary>
        public override string ToString()
        {
            return Int32.ToString(CultureInfo.InvariantCulture);
        }

        #region Conversions
        public static explicit operator byte(ValueUnion union) { return union.Byte; }

        /// <summary>
        /// The nullable conversions map a null union to null and otherwise read one field.
        /// </summary>
        public static explicit operator byte?(ValueUnion? union) { return union == null ? null : (byte?)union.Value.Byte; }

        /// <summary>
        /// Each implicit conversion into the union starts from zero, so only the bytes of the
        /// written field can be non-zero.
        /// </summary>
        public static implicit operator ValueUnion(byte value) { var x = default(ValueUnion); x.Byte = value; return x; }

        public static explicit operator short(ValueUnion union) { return union.Int16; }

        public static explicit operator short?(ValueUnion? union) { return union == null ? null : (short?)union.Value.Int16; }

        public static implicit operator ValueUnion(short value) { var x = default(ValueUnion); x.Int16 = value; return x; }

        public static explicit operator int(ValueUnion union) { return union.Int32; }

        public static explicit operator int?(ValueUnion? union) { return union == null ? null : (int?)union.Value.Int32; }

        public static implicit operator ValueUnion(int value) { var x = default(ValueUnion); x.Int32 = value; return x; }

        public static explicit operator float(ValueUnion union) { return union.Float; }

        public static explicit operator float?(ValueUnion? union) { return union == null ? null : (float?)union.Value.Float; }

        public static implicit operator ValueUnion(float value) { var x = default(ValueUnion); x.Float = value; return x; }
        #endregion
    }
}
