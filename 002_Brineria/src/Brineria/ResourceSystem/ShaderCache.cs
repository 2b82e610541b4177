/*
 * Replaces a material's shader with whatever Shader.Find returns for the same name. Results are
 * cached by name, ignoring case, and by the original shader's instance ID, so later materials skip
 * the lookup. Default is one shared instance.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class ShaderCache
    {
        public static readonly ShaderCache Default = new ShaderCache();

        public readonly Dictionary<string, Shader> cache;
        /// <summary>
        /// Keyed by the instance ID of the shader a material arrived with. Null values are stored
        /// too, marking shaders with no match.
        /// </summary>
        public readonly Dictionary<int, Shader> redirect;

        public ShaderCache()
        {
            cache = new Dictionary<string, Shader>(StringComparer.OrdinalIgnoreCase);
            redirect = new Dictionary<int, Shader>(global::BRARIMEX.Int32Comparer.Default);
        }

        /// <summary>
        /// Replaces the shader of the material with a caached shader that sharing the same name.
        /// </summary>
        /// <param name="material">The material to fix.</param>
        public void FixMaterial(Material material)
        {
            if (material == null)
                return;

            Shader shader = material.shader;
            if (shader == null)
                return;

            Shader redirected;
            int instanceId = shader.GetInstanceID();
            if (redirect.TryGetValue(instanceId, out redirected))
            {
                if(redirected != null)
                    material.shader = redirected;

                return;
            }

            var name = shader.name;
            if (!cache.TryGetValue(name, out redirected))
            {
                // A null result is cached as well, so an unresolved name is not searched again and
                // the material keeps its shader. A name found in the cache under a new instance ID
                // does not add that ID to redirect.
                redirected = Shader.Find(name);
                cache[name] = redirected;
                redirect[instanceId] = redirected;
            }

            if (redirected != null)
                material.shader = redirected;
        }
    }
}
