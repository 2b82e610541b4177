using UnityEngine;

namespace com.ootii.MeshMerge
{
    /// <summary>
    /// Marks a combined mesh object. MeshFilterIDs stays null until it is set.
    /// </summary>
    public class MergedMesh : MonoBehaviour
    {
        /// <summary>
        /// The IDs of the MeshFilters that were combined
        /// </summary>
        public int[] MeshFilterIDs = null;
    }
}
