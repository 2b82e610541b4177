/*
 * Maps a ComplexConstructionType to a new complex building that wraps the given placing wrapper.
 * Error logs a message and hands back a return value the caller chooses.
 */
using CityBuilder.Buildings.Wrappers;
using UnityEngine;

namespace Brineria.Game
{
    /// <summary>
    /// This class is responsible for the selection and instantiation of ComplexBuildings
    /// </summary>
    public class ComplexBuildingFactory
    {
        public static ComplexBuilding Create(ComplexConstructionType type, PlacingWrapper wrapper)
        {
            switch (type)
            {
                case ComplexConstructionType.Storey:
                    return new StairedBuilding(wrapper);
                case ComplexConstructionType.Parts:
                    return new PartsBuilding(wrapper);
                case ComplexConstructionType.PartsModuled:
                    return new PartsModuleComplexBuilding(wrapper);
                default:
                    // Types without a case give null, so callers must check the result.
                    return null;
            }
        }

        protected static T Error<T>(string text, T retVal)
        {
            Debug.LogError(text);
            return retVal;
        }
    }
}
