/*
 * Wraps any object and converts it to a primitive or a DateTime through try-style methods that
 * return false with the type's default value when no conversion branch applies. The constructor
 * sorts the object into one category, and every As method switches on that category. Strings go
 * through the target type's TryParse. Other IConvertible objects go through the matching
 * IConvertible method with the optional provider. Null and all other objects yield false.
 */
using System;

namespace BRARIMEX.Runtime.Serialization
{
    public struct PrimitiveTypeConverter
    {
        public enum ObjectType : byte
        {
            Null,
            String,
            Convertable,
            Unknown,
        }
        public readonly object instance;

        public readonly ObjectType objectType;

        public PrimitiveTypeConverter(object instance)
        {
            this.instance = instance;
            // String is tested before IConvertible because string also implements IConvertible;
            // this order sends text to the parsing branches rather than to IConvertible.ToXxx.
            if (instance == null) objectType = ObjectType.Null;

            else if (instance is string) objectType = ObjectType.String;
            else if (instance is IConvertible) objectType = ObjectType.Convertable;
            else objectType = ObjectType.Unknown;
        }

        /// <summary>
        /// The string branch parses with the current culture and ignores provider. The IConvertible
        /// branch can throw instead of returning false: an int of 300 raises OverflowException in
        /// ToByte, because the try behaviour covers only parsing.
        /// </summary>
        public bool AsByte(out byte value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                case ObjectType.String: return Byte.TryParse((string)instance, out value);
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToByte(provider);
                    return true;
                default:
                    value = 0;
                    return false;
            }
        }

        public bool AsChar(out char value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                // Char.TryParse accepts only a string of exactly one character, so "a" yields 'a'
                // and "ab" yields false.
                case ObjectType.String: return Char.TryParse((string)instance, out value);
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToChar(provider);
                    return true;
                default:
                    value = '\0';
                    return false;
            }
        }
        public bool AsBool(out bool value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                // Text is first tried as "true" or "false" in any letter case. Failing that, an
                // integer string is accepted only as 1 or 0: "1" gives true, "0" gives false, and
                // "2" returns false with value still false from the failed Boolean.TryParse.
                case ObjectType.String: 
                    if (Boolean.TryParse((string)instance, out value)) return true;
                    int ui;
                    if(Int32.TryParse((string)instance, out ui))
                    {
                        if (ui == 1) value = true;
                        else if (ui == 0) value = false;
                        else return false;

                        return true;
                    }
                    return false;
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToBoolean(provider);
                    return true;
                default:
                    value = false;
                    return false;
            }
        }
        public bool AsInt32(out int value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                case ObjectType.String: return Int32.TryParse((string)instance, out value);
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToInt32(provider);
                    return true;
                default:
                    value = 0;
                    return false;
            }
        }
        /// <summary>
        /// This AsInt32 overload is selected by an out uint argument and fills it through
        /// UInt32.TryParse or IConvertible.ToUInt32, so a string such as "-1" fails to parse and
        /// returns false.
        /// </summary>
        public bool AsInt32(out uint value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                case ObjectType.String: return UInt32.TryParse((string)instance, out value);
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToUInt32(provider);
                    return true;
                default:
                    value = 0;
                    return false;
            }
        }

        public bool AsInt64(out long value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                case ObjectType.String: return Int64.TryParse((string)instance, out value);
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToInt64(provider);
                    return true;
                default:
                    value = 0;
                    return false;
            }
        }

        public bool AsUInt64(out UInt64 value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                case ObjectType.String: return UInt64.TryParse((string)instance, out value);
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToUInt64(provider);
                    return true;
                default:
                    value = 0;
                    return false;
            }
        }

        public bool AsFloat(out float value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                // No provider is passed here, so whether "1.5" or "1,5" parses depends on the
                // thread's current culture, while the IConvertible branch uses provider.
                case ObjectType.String: return float.TryParse((string)instance, out value);
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToSingle(provider);
                    return true;
                default:
                    value = 0;
                    return false;
            }
        }

        public bool AsDouble(out double value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                case ObjectType.String: return double.TryParse((string)instance, out value);
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToDouble(provider);
                    return true;
                default:
                    value = 0;
                    return false;
            }
        }
        public bool AsDateTime(out DateTime value, IFormatProvider provider = null)
        {
            switch (objectType)
            {
                // Unlike the numeric methods, the string branch passes provider to
                // DateTime.TryParse, so text and IConvertible inputs are read with the same
                // culture; a null provider means the current culture.
                case ObjectType.String: return DateTime.TryParse((string)instance, provider, System.Globalization.DateTimeStyles.None, out value);
                case ObjectType.Convertable:
                    value = ((IConvertible)instance).ToDateTime(provider);
                    return true;
                default:
                    // Failure yields DateTime.MinValue, which is what new DateTime() produces.
                    value = new DateTime();
                    return false;
            }
        }
    }
}
