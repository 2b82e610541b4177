/*
 * Editable settings for dependency collection: whether models may be turned into prefabs, plus
 * four directory paths that are normalized each time the config is saved.
 */
namespace Brineria.Game.ResourceSystem
{
    using Brineria.ResourceSystem;
    using BRARIMEX;
    using UnityEngine;

    public class DefaultDependencyCollectorConfig : ScriptableConfig
    {
        public bool convertModelToPrefab;

        [PathView(defaultPath = "assets/built-in/materials", isFile = false, backslash = false, useLower = true)]
        public string builtinMaterials = "assets/built-in/materials";
        [PathView(defaultPath = "assets/built-in/shaders", isFile = false, backslash = false, useLower = true)]
        public string builtinShaders = "assets/built-in/shaders";
        [PathView(defaultPath = "assets/built-in/textures", isFile = false, backslash = false, useLower = true)]
        public string builtinTextures = "assets/built-in/textures";
        [PathView(defaultPath = "assets/src", isFile = false, backslash = false, useLower = true)]
        public string sourcesDirectory = "assets/src";

        /// <summary>
        /// True only when conversion is switched on and a sources directory is set. Turning the
        /// flag on with an empty sourcesDirectory still gives false.
        /// </summary>
        public bool CanConvertModelToPrefab
        {
            get
            {
                return convertModelToPrefab && !string.IsNullOrEmpty(sourcesDirectory);
            }
        }

        /// <summary>
        /// Normalizes the four directory fields in place on every save, so readers always see
        /// forward slashes and no trailing slash.
        /// </summary>
        protected override void OnSaving()
        {
            base.OnSaving();
            this.FixDirectoryPath(ref builtinMaterials);
            this.FixDirectoryPath(ref builtinShaders);
            this.FixDirectoryPath(ref builtinTextures);
            this.FixDirectoryPath(ref sourcesDirectory);
        }

        /// <summary>
        /// Converts backslashes to '/' and removes a single trailing '/'. For example,
        /// "assets\src\" becomes "assets/src". Null or empty values are left as they are.
        /// </summary>
        protected void FixDirectoryPath(ref string path)
        {
            if (string.IsNullOrEmpty(path)) return;

            path = path.Replace('\\', '/');
            int last = path.LastIndexOf('/');
            if (last == path.Length - 1)
            {
                path = path.Substring(0, path.Length - 1);
            }
        }        
    }
}
