/*
 * Configuration asset listing shader replacements and shaders to leave untouched when objects are
 * made transparent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brineria.IO;

[ConfigPath("Resources/Settings/AlphaShaderReplacements")]
public class AlphaShaderReplacements : ConfigFile<AlphaShaderReplacements>
{

    [Serializable]
    public class ShaderReplacementEntry
    {
        public Shader source;
        public Shader replacement;
    }

    public List<ShaderReplacementEntry> entries = new List<ShaderReplacementEntry>();

    public List<Shader> ignoredShaders = new List<Shader>();

    private Dictionary<Shader, Shader> map;

    /// <summary>
    /// Builds the lookup on first call from entries. Entries missing either shader are logged and
    /// skipped, and a later entry with the same source overwrites an earlier one. The map is not
    /// rebuilt if entries change afterward, and unmapped shaders return null.
    /// </summary>
    public Shader GetReplacement(Shader shader)
    {
        if (map == null)
        {
            map = new Dictionary<Shader, Shader>();
            foreach (var entry in entries)
            {
                Shader source = entry.source;
                Shader replacement = entry.replacement;
                if (source == null)
                {
                    Debug.LogError("source shader is null, replacement shader: " + replacement);
                }
                else
                    if (replacement == null)
                {
                    Debug.LogError("replacement shader is null, source shader: " + source);
                }
                else
                {
                    map[source] = replacement;
                }
            }
        }
        Shader value;
        map.TryGetValue(shader, out value);
        return value;
    }

    /// <summary>
    /// A linear search over the list, so each call costs time proportional to the number of ignored
    /// shaders.
    /// </summary>
    public bool IsIgnored(Shader shader)
    {
        return ignoredShaders.Contains(shader);
    }

}
