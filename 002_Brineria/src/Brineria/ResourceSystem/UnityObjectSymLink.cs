/*
 * A Unity asset that wraps another Unity object and hands it out untyped through AsObject; Dispose
 * does nothing.
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class UnityObjectSymLink : ScriptableObject, IDisposable, IResource, ISymLink
    {
        public UnityEngine.Object resource;

        public object AsObject()
        {
            return resource;
        }

        public void Dispose()
        {
        }
    }
}
