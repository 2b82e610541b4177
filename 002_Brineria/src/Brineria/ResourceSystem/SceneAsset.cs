/*
 * Empty UnityEngine.Object type that the default type table registers for Scene resources.
 */
using System;
using BRARIMEX;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class SceneAsset : UnityEngine.Object
    {
        public SceneAsset()
        {

        }
    }
}
