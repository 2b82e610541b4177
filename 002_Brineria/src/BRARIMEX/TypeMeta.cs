/*
 * Caches reflection facts about a type: its instance fields, its custom attributes, and whether
 * its values contain any object references. Require returns one shared TypeMeta per Type from a
 * static cache, and each fact is computed on first use and then stored. HasReferenceTypes walks
 * the field types, recursing into value-type fields through Require. RequireToClearArray uses that
 * answer to tell whether an array of the type holds references.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BRARIMEX
{
    public class TypeMeta
    {
        private sealed class ObjectEquality : IEqualityComparer<object>
        {
            public static readonly ObjectEquality Default = new ObjectEquality();

            public bool Equals(object x, object y)
            {
                return Object.Equals(x, y);
            }

            public int GetHashCode(object x)
            {
                return x.GetHashCode();
            }
        }

        private static readonly FieldInfo[] emptyFields = new FieldInfo[0];
        private static readonly Dictionary<object, TypeMeta> cache = new Dictionary<object, TypeMeta>(ReferenceEquality.Default);

        protected FieldInfo[] cacheFields;
        protected object[] cacheAttributes;
        protected ConstructorInfo defaultConstructor;
        /// <summary>
        /// Null until computed or set; the setter lets a caller override the computed answer.
        /// </summary>
        protected bool? hasReferenceTypes;

        public readonly Type type;

        public readonly bool isValueType;
        public readonly bool isPrimitiveType;

        public TypeMeta(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            this.type = type;
            this.isValueType = type.IsValueType;
            // Enums and types that IsSystemValueType accepts count as primitive, and
            // HasReferenceTypes treats those as holding no references.
            this.isPrimitiveType = IsPrimitiveType(type);
        }

        public static TypeMeta Require(Type type)
        {
            TypeMeta meta;
            if (cache.TryGetValue(type, out meta))
            {
                return meta;
            }

            meta = new TypeMeta(type);
            cache[type] = meta;

            return meta;
        }

        public bool HasReferenceTypes
        {
            get
            {
                if (this.hasReferenceTypes.HasValue)
                {
                    return this.hasReferenceTypes.Value;
                }

                if (!this.isPrimitiveType)
                {
                    var fields = this.Fields;
                    // A field of a reference type ends the scan with true, while a value-type
                    // field counts only if its own type holds references. Example: a struct whose
                    // only field is an enum gets false, and one that adds a string field gets true
                    // at that field.
                    for (var i = fields.Length - 1; i >= 0; i--)
                    {
                        Type valueType = fields[i].FieldType;
                        if (valueType.IsValueType)
                        {
                            TypeMeta meta = Require(valueType);
                            if (!meta.HasReferenceTypes)
                            {
                                continue;
                            }
                        }

                        this.hasReferenceTypes = true;
                        return true;
                    }
                }

                this.hasReferenceTypes = false;
                return false;
            }
            set { this.hasReferenceTypes = value; }
        }

        public FieldInfo[] Fields
        {
            get
            {
                if (this.cacheFields != null)
                {
                    return this.cacheFields;
                }

                // Reads instance fields of any visibility; static fields are not part of each
                // value and are left out.
                this.cacheFields = this.type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance) ?? emptyFields;
                return this.cacheFields;
            }
        }

        public object[] Attributes
        {
            get
            {
                if (this.cacheAttributes != null)
                {
                    return this.cacheAttributes;
                }

                // Passing true includes attributes inherited from base types.
                this.cacheAttributes = this.type.GetCustomAttributes(true);
                return this.cacheAttributes;
            }
        }

        public bool RequireToClearArray
        {
            get
            {
                // Array elements of a reference type are references themselves, so the answer is
                // true whatever the fields are.
                if (!this.isValueType)
                {
                    return true;
                }

                if (this.hasReferenceTypes != null)
                {
                    return this.hasReferenceTypes.Value;
                }

                return this.HasReferenceTypes;
            }
        }

        private static bool IsPrimitiveType(Type type)
        {
            if (type.IsEnum)
            {
                return true;
            }

            if (type.IsSystemValueType())
            {
                return true;
            }

            return false;
        }
    }
}
