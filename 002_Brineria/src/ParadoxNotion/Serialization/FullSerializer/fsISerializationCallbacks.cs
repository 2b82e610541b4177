using System;

namespace ParadoxNotion.Serialization.FullSerializer {
    /// <summary>
    /// Interface used for callbacks during serialization and deserialization. 
    /// </summary>
    public interface fsISerializationCallbacks {
        void OnBeforeSerialize(Type storageType);
        void OnAfterSerialize(Type storageType, ref fsData data);
        void OnBeforeDeserialize(Type storageType, ref fsData data);
        void OnAfterDeserialize(Type storageType);
    }
}
