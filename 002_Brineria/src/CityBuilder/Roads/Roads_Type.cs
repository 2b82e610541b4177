using UnityEngine;
using BRARIMEX;

namespace CityBuilder.Roads
{
    public enum RoadType
    {
        /// <summary>
        /// None is 0, so an unset RoadType means no road shape.
        /// </summary>
        None,
        /// <summary>
        /// Straight
        /// </summary>
        Straight, 
        /// <summary>
        /// T-type
        /// </summary>
        Ttype, 
        /// <summary>
        /// X-road
        /// </summary>
        Xroad,
        /// <summary>
        /// Turn
        /// </summary>
        Turn,
        /// <summary>
        /// End road
        /// </summary>
        End 
    }

    public enum RoadMaterialType 
    { 
        /// <summary>
        /// None is 0, so an unset RoadMaterialType means no material.
        /// </summary>
        None, 
        Asphalt, 
        Dirt, 
        Pedestrian, 
        Water, 
        Broken 
    }
}
