/*
 * Adds a TextGenerator extension that appends the generated UI vertices to a DynamicArray through
 * a pooled List.
 */
using System.Collections.Generic;
using UnityEngine;
using BRARIMEX.Collections;

namespace UnityEngine.UI
{
    public static class TextGeneratorExtensions
    {
        static TextGeneratorExtensions()
        {
            
        }
        
        #region Text

        public static void GetVertices(this TextGenerator textGenerator, DynamicArray<UIVertex> vertices)
        {
            var result = ListPool<UIVertex>.Lazy.Get();
            
            textGenerator.GetVertices(result);

            // The copy starts writing at size, so the array needs room for result.Count more
            // entries; with size 8 and 12 vertices, entries 8 to 19 are filled and size becomes
            // 20.
            vertices.EnsureFitMore(result.Count);
            
            result.CopyTo(vertices.array, vertices.size);

            vertices.size += result.Count;

            ListPool<UIVertex>.Lazy.Return(result);
        }

        #endregion
    }
}
