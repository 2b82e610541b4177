/*
 * Link store that pairs a named image with a preloader object. NextAsset shows the preloader,
 * hides the image and starts loading the asset into the image. The load callback swaps the two
 * back.
 */
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.News;
using UnityEngine;
using UnityEngine.UI;
using ImageQuick = UnityEngine.UI.ImageQuick;
using BRARIMEX;
using BRARIMEX.Utility;

namespace Project.Game.UI.uGUI.Elements
{
    public class ImageWithPreloader : UILinksStore
    {
        public ImageQuick Image
        {
            get { return GetComponentByObject<ImageQuick>("image"); }
        }

        public GameObject Preloader
        {
            get { return this["preloader"]; }
        }

        public void NextAsset(string asset)
        {
            SwitchPreloader(true);
            DynamicImageExtensions.NextAsset(Image, asset, () => SwitchPreloader(false));
        }

        void SwitchPreloader(bool isLoading)
        {
            Preloader.SetActive(isLoading);
            // The preloader and the image are always set to opposite states.
            uGUITools.SetVisible(Image, !isLoading);
        }
    }
}
