/*
 * Groups the mesh filters, meshes and transform matrices that share one material, collected
 * together for mesh merging.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.MeshMerge
{
    public class MaterialMeshes
    {
        public Material Material = null;
        public List<MeshFilter> MeshFilters = new List<MeshFilter>();
        public List<Mesh> Meshes = new List<Mesh>();
        public List<Matrix4x4> Transform = new List<Matrix4x4>();
    }
}
