/*
 * Settings for processing the resource manifest: the platform table, deploy path, cleanup and
 * per-file asset count. Also defines ResourceBuildPlatform, a serializable pair of an integer
 * build target and a platform name. BuildPlatformConfig searches these pairs to turn a build
 * target into a ResourcePlatform. The default table maps every macOS standalone target to one
 * platform and every Windows standalone target to another. It also gives iOS, Android and WebGL
 * one entry each.
 */
namespace Brineria.Game.ResourceSystem
{    
    using System;
    using Brineria.ResourceSystem;
    using BRARIMEX;    
    using UnityEngine;    

    public class ManifestProcessConfig : ScriptableConfig
    {
        [LiveEditor]
        public BuildPlatformConfig platforms;
        [PathView(defaultPath = "build/res", isFile = false)]
        public string deployPath = "bundles";              
        public bool clean = true;
        public int maxAssetsPerFile = 1;
        public bool deleteAssets;
    }
    /// <summary>
    /// Stores the platform as a name string instead of a ResourcePlatform reference.
    /// BuildPlatformConfig resolves the name back through ResourcePlatform.Require.
    /// </summary>
    [Serializable]
    public struct ResourceBuildPlatform
    {
        [SerializeField]
        int _buildTarget;
        [SerializeField]
        string _platform;

        public ResourceBuildPlatform(int buildTarget, ResourcePlatform platform)
        {
            this._buildTarget = buildTarget;
            this._platform = platform.name;
        }
        public ResourceBuildPlatform(int buildTarget, string platform)
        {
            this._buildTarget = buildTarget;
            this._platform = platform;
        }

        /// <summary>
        /// Built once, when the type is first used. CraeteDefaults itself returns a new array on
        /// each call, so callers that edit their copy leave this one unchanged.
        /// </summary>
        public static readonly ResourceBuildPlatform[] Defaults = CraeteDefaults();
        public static ResourceBuildPlatform[] CraeteDefaults()
        {
            return new ResourceBuildPlatform[] {
                 new ResourceBuildPlatform((int)ResourceBuildTarget.StandaloneOSXUniversal, ResourcePlatform.OSX),
                 new ResourceBuildPlatform((int)ResourceBuildTarget.StandaloneOSXIntel, ResourcePlatform.OSX),
                 new ResourceBuildPlatform((int)ResourceBuildTarget.StandaloneOSXIntel64, ResourcePlatform.OSX),

                 new ResourceBuildPlatform((int)ResourceBuildTarget.StandaloneWindows, ResourcePlatform.Windows),
                 new ResourceBuildPlatform((int)ResourceBuildTarget.StandaloneWindows64, ResourcePlatform.Windows),

                 new ResourceBuildPlatform((int)ResourceBuildTarget.iOS, ResourcePlatform.iOS),

                 new ResourceBuildPlatform((int)ResourceBuildTarget.Android, ResourcePlatform.Android),

                 new ResourceBuildPlatform((int)ResourceBuildTarget.WebGL, ResourcePlatform.WebGL),
             };
        }

        public int BuildTarget { get { return this._buildTarget; } set { this._buildTarget = value; } }
        public string Platform { get { return this._platform; } set { this._platform = value; } }
    }
}
