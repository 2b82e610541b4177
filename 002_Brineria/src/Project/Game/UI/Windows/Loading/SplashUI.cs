/*
 * Shows a splash image on a coloured background for a given number of seconds and returns a future
 * for that delay. The window hides itself when the delay's callback runs. Starting a new splash
 * replaces the pending future and rejects the earlier one with "canceled".
 */
using Brineria.Game.UI;
using Brineria.UI.uGUI;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Serialization;
using BRARIMEX.Utility;
using UnityEngine;

namespace Project.Game.UI.Windows.Loading
{
    public class SplashUI : uGUIWindow
    {
        public static readonly SplashState CYTERA = new SplashState
        {
            imgUri = AssetUri.Parse("ui/app/cytera-splash"),
            backColor = Color.black
        };

        protected Brineria.Game.UI.IState<SplashState> view;
        protected Future promise;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            view = gameObject.RequireComponent<SplashView>();
        }

        public IFuture ShowCyteraSplash()
        {
            return ShowSplash(CYTERA, 2);
        }

        /// <summary>
        /// Initialize makes sure the view lookup from OnInitialize has run before the view is used.
        /// The previous future is kept aside and rejected only after the new one is in place.
        /// </summary>
        public IFuture ShowSplash(SplashState state, float seconds)
        {
            Initialize();

            var oldPromise = promise;

            view.SetData(state);
            promise = Promise.Delay(seconds);
            promise.Tap(() =>
            {
                this.SetVisible(false);
            });
            SetVisible(true);
            view.SetVisible(true);

            oldPromise.TryReject("canceled");

            return promise;
        }
    }
}
