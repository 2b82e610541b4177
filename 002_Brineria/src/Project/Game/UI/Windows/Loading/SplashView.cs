using BRARIMEX;
using Brineria.Game.UI;
using Brineria.ResourceSystem;
using Brineria.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Game.UI.Windows.Loading
{
    public class SplashView : UStateView<SplashState, SplashView.Links>
    {
        protected override void OnRender()
        {
            // SetNativeSize runs only after the sprite has arrived, so the logo takes the size of
            // the image that was loaded.
            GameResources.NextOverrideSpritePromise(@_.Logo, data.imgUri).Tap(() =>
            {
                @_.Logo.SetNativeSize();
            });

            @_.Back.color = data.backColor;
        }

        /// <summary>
        /// The view is cleared on disable so that the next time it is shown, the old logo is not
        /// visible while the new sprite loads.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            // make sure the state is reset so that on next instance is no image shown when loading a new one
            this.RenderEmpty();
        }

        public class Links : UILinksStore
        {
            // ReSharper disable once InconsistentNaming
            public Image Logo
            {
                get { return RequireComponentByObject<Image>("logo"); }
            }
            public Image Back
            {
                get { return RequireComponentByObject<Image>("background"); }
            }
        }
    }
}
