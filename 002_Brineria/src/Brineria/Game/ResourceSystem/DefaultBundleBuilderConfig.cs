/*
 * Editable settings for building asset bundles: the output directory, how many assets go in each
 * file, whether names keep their extension, and a linked CommonPathConfig.
 */
namespace Brineria.Game.ResourceSystem
{
    using Brineria.ResourceSystem;
    using BRARIMEX;
    using UnityEngine;

    public class DefaultBundleBuilderConfig : ScriptableConfig
    {
        [PathView(defaultPath = "build/asset-bundles", isFile = false)]
        public string pathToBundles = "build/asset-bundles";
        public int maxAssetsPerFile = 1;
        public bool withoutExtension;
        [LiveEditor]
        public CommonPathConfig commonPath;
       
    }
}
