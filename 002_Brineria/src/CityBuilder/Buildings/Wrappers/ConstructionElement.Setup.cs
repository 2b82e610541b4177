using UnityEngine;
using Brineria.Game;

namespace CityBuilder.Buildings.Wrappers
{
    public enum ConstructionElementType
    {
        /// <summary>
        /// When we don't upgrade building
        /// </summary>
        None,
        /// <summary>
        /// Ground
        /// </summary>
        Ground,
        /// <summary>
        /// Base Construction
        /// </summary>
        Base,
        /// <summary>
        /// Second Part of building - like second floor
        /// </summary>
        Floor,
        /// <summary>
        /// MaxValue is a count sentinel, not an element. Kept last, it equals the number of members
        /// before it (4).
        /// </summary>
        MaxValue,
    }

    public struct ConstructionElementSetup
    {
        public ConstructionElementType type;
        public int index;
        /// <summary>
        /// A default setup has type None, index 0 and empty false.
        /// </summary>
        public bool empty;       
    }
}
