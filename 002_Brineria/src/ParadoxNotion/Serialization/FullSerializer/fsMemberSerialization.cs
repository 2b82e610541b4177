namespace ParadoxNotion.Serialization.FullSerializer {
    /// <summary>
    /// Defines member serialization options.
    /// </summary>
    public enum fsMemberSerialization {
        /// <summary>
        /// Only serialize members that are marked with the SerializeField attribute.
        /// </summary>
        OptIn,

        /// <summary>
        /// Serialize all members except for those marked with the NotSerialized attribute.
        /// </summary>
        OptOut,

        /// <summary>
        /// Serialize all public members except for those marked with the NotSerialized attribute.
        /// </summary>
        Default
    }
}
