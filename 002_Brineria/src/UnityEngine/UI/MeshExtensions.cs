/*
 * Extension methods that let a Mesh take its vertices, colors, UVs, normals, tangents and
 * triangles from a DynamicArray. Each one copies the items into a List borrowed from the matching
 * ListPool, passes that list to the Mesh method that accepts a List, and then returns the list to
 * the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using BRARIMEX.Collections;

namespace UnityEngine.UI
{
    public static class MeshExtensions
    {
        static MeshExtensions()
        {
            
        }

        #region Mesh

        public static void SetVertices(this Mesh mesh, DynamicArray<Vector3> vertices)
        {
            // Borrowing from the pool, instead of creating a List, avoids a fresh allocation on
            // each mesh update.
            var list = ListPool<Vector3>.Lazy.Get();
            
            list.AddRange(vertices);

            mesh.SetVertices(list);

            // The list goes back to the pool only after the mesh call returns; returning it
            // earlier would let another caller reuse it while it is still being read.
            ListPool<Vector3>.Lazy.Return(list);
        }

        public static void SetColors(this Mesh mesh, DynamicArray<Color> colors)
        {
            var list = ListPool<Color>.Lazy.Get();
            
            list.AddRange(colors);

            mesh.SetColors(list);

            ListPool<Color>.Lazy.Return(list);
        }

        public static void SetColors(this Mesh mesh, DynamicArray<Color32> colors)
        {
            var list = ListPool<Color32>.Lazy.Get();
            
            list.AddRange(colors);

            mesh.SetColors(list);

            ListPool<Color32>.Lazy.Return(list);
        }

        public static void SetUVs(this Mesh mesh, int channel, DynamicArray<Vector2> uvs)
        {
            var list = ListPool<Vector2>.Lazy.Get();
            
            list.AddRange(uvs);

            // channel selects the UV set; the Vector2, Vector3 and Vector4 overloads give two,
            // three or four components per coordinate.
            mesh.SetUVs(channel, list);

            ListPool<Vector2>.Lazy.Return(list);
        }

        public static void SetUVs(this Mesh mesh, int channel, DynamicArray<Vector3> uvs)
        {
            var list = ListPool<Vector3>.Lazy.Get();
            
            list.AddRange(uvs);

            mesh.SetUVs(channel, list);

            ListPool<Vector3>.Lazy.Return(list);
        }

        public static void SetUVs(this Mesh mesh, int channel, DynamicArray<Vector4> uvs)
        {
            var list = ListPool<Vector4>.Lazy.Get();
            
            list.AddRange(uvs);

            mesh.SetUVs(channel, list);

            ListPool<Vector4>.Lazy.Return(list);
        }

        public static void SetNormals(this Mesh mesh, DynamicArray<Vector3> normals)
        {
            var list = ListPool<Vector3>.Lazy.Get();
            
            list.AddRange(normals);

            mesh.SetNormals(list);

            ListPool<Vector3>.Lazy.Return(list);
        }

        public static void SetTangents(this Mesh mesh, DynamicArray<Vector4> tangents)
        {
            var list = ListPool<Vector4>.Lazy.Get();
            
            list.AddRange(tangents);

            mesh.SetTangents(list);

            ListPool<Vector4>.Lazy.Return(list);
        }

        /// <summary>
        /// submesh is the index of the submesh whose triangle indices are set from the array.
        /// </summary>
        public static void SetTriangles(this Mesh mesh, DynamicArray<int> triangles, int submesh)
        {
            var list = ListPool<int>.Lazy.Get();
            
            list.AddRange(triangles);

            mesh.SetTriangles(list, submesh);

            ListPool<int>.Lazy.Return(list);
        }

        #endregion
    }
}
