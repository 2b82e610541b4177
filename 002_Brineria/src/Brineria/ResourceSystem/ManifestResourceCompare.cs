/*
 * Orders manifest records for download, first by a type priority table and then by ascending size.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
    public class ManifestResourceCompare : IComparer<ManifestResourceInfo>
    {
        /// <summary>
        /// Below is the loosely ordered "cost" or priority of downloading.
        /// 
        /// 1) Shaders
        /// 2) Materials
        /// 3) Animations
        /// 4) Animator Controllers
        /// 5) GameObjects
        /// </summary>
        public static readonly ManifestResourceCompare Default;

        /// <summary>
        /// Maps a type name to its rank, and lower ranks sort first; Default matches names ignoring
        /// case.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, int> typeToPriority;

        static ManifestResourceCompare()
        {
            // The pre-increment gives Shader 1, Material 2, Animation 3, AnimatorController 4 and
            // GameObject 5.
            int priority = 0;
            Default = new ManifestResourceCompare()
            {
                typeToPriority = new System.Collections.Generic.Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
                {
                    { ManifestTypesByName.ShaderType, ++priority },
                    { ManifestTypesByName.MaterialType, ++priority },
                    { ManifestTypesByName.AnimationType, ++priority },
                    { ManifestTypesByName.AnimatorControllerType, ++priority },
                    { ManifestTypesByName.GameObjectType, ++priority },
                }
            };
        }

        /// <summary>
        /// Will check the resource type and then try the size/cost
        /// </summary>
        public int Compare(ManifestResourceInfo x, ManifestResourceInfo y)
        {
            // A null record sorts after every non-null record, and two nulls compare equal.
            if (x == null)
                return (y == null) ? ( 0) : (1);
            else if (y == null)
                return (-1);

            // First
            if(typeToPriority != null && string.Equals(x.type, y.type, StringComparison.OrdinalIgnoreCase) == false)
            {
                // A type missing from the table ranks Int32.MaxValue, after every listed type.
                // Example: Material (2) against Shader (1) gives a positive result, so the shader
                // comes first. Mesh against Texture both get Int32.MaxValue and fall through to
                // size.
                int priorityX;
                if (typeToPriority.TryGetValue(x.type, out priorityX) == false)
                    priorityX = Int32.MaxValue;

                int priorityY;
                if (typeToPriority.TryGetValue(y.type, out priorityY) == false)
                    priorityY = Int32.MaxValue;

                var priorityCompare = priorityX.CompareTo(priorityY);
                if (priorityCompare != 0)
                    return priorityCompare;
            }

            // The same type or an equal rank falls back to smaller size first. With a null table,
            // only size is compared.
            var sizeCompare = x.size.CompareTo(y.size);
            if (sizeCompare != 0)
                return sizeCompare;

            return 0;
        }
    }
}
