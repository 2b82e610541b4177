using System;

namespace ParadoxNotion.Serialization.FullSerializer {
    // Used to store the relative type of a data definition. This is more primitive than
    // System.Type, but is sufficient to represent JSON documents. Proper serializer
    // implementations should use Type to store the actual type that is serialized, but sometimes
    // its neccessary to deal with the more primitive versions (such as with JSON). Another instance
    // is with .NET value types. These are serialized as Object, but need to be converted back into
    // value types when deserialized.
    public enum fsDataType {
        /// <summary>
        /// The definition is an array.
        /// </summary>
        Array,

        /// <summary>
        /// The definition is an object.
        /// </summary>
        Object,

        /// <summary>
        /// The definition is a double.
        /// </summary>
        Double,

        /// <summary>
        /// The definition is an int64.
        /// </summary>
        Int64,

        /// <summary>
        /// The definition is a boolean.
        /// </summary>
        Boolean,

        /// <summary>
        /// The definition is a string.
        /// </summary>
        String,

        /// <summary>
        /// The definition is empty.
        /// </summary>
        Null
    }
}
