/*
 * Maps integer build targets to resource platforms through a serialized array of
 * ResourceBuildPlatform entries. Reset fills the array with the default table from
 * ResourceBuildPlatform.
 */
namespace Brineria.Game.ResourceSystem
{
    using Brineria.ResourceSystem;
    using BRARIMEX;
    using UnityEngine;

    public class BuildPlatformConfig : ScriptableConfig
    {
        [SerializeField, HideInInspector]
        protected ResourceBuildPlatform[] platforms;
        
        [SerializeField]
        protected ReorderableListView platformsView;
        public BuildPlatformConfig()
        {
            InitializeViews();
        }

        /// <summary>
        /// Returns the platform of the first entry whose target matches, resolved by name through
        /// ResourcePlatform.Require. It returns null when no entry matches or the array is unset.
        /// </summary>
        public ResourcePlatform GetResorucePlatform(int buildTarget)
        {
            if (platforms == null) return null;
            foreach (var item in platforms)
            {
                if (item.BuildTarget == buildTarget)
                {
                    return ResourcePlatform.Require(item.Platform);
                }
            }

            return null;
        }

        public void Reset()
        {
            // CraeteDefaults builds a new array on each call, so edits to this config never change
            // the shared Defaults table.
            platforms = ResourceBuildPlatform.CraeteDefaults();
        }
        protected void InitializeViews()
        {
        }

    }
}
