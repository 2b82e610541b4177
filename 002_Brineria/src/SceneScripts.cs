/*
 * Holds one build zone reference on a scene object.
 */
using UnityEngine;

public class SceneScripts : MonoBehaviour
{
    #region Fields

    public BuildZoneEntity zone;

    #endregion

    #region Methods
    #endregion
};
