/*
 * Drives colour-grading blends on the main camera's AmplifyColorBase component. Initialize lists
 * the files under the "filters" resource directory into assets as Texture2D resource options and
 * caches two delegates. Until it runs, BlendTo and BlendToDefault do nothing. BlendTo records the
 * target handle in a shared AmplifyReference, whose OnReferenceUpdate starts the blend when the
 * resource status is Void or Success. When a blend completes, OnAmplifySwitchComplete clears the
 * previous handle and disables the component if the reference has no texture left, so returning to
 * the default ends with the effect switched off.
 */
using System;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
    /// <summary>
    /// Provides simple access to the Amplify plugin
    /// </summary>
	public static class AmplifyService
    {

        #region Statics

        private const string AMPLIFY = "AMPLIFY";
        public static readonly NameKey32            Directory           = new NameKey32("filters");
        /// <summary>
        /// One entry per listed file, in list order, each with the "res" scheme and the file's name
        /// and extension under Directory.
        /// </summary>
        public static          ResourceOptions[]    assets;

        #endregion
        #region Fields

        /// <summary>
        /// Set once by Initialize; blending calls never check this flag before it is set, they just
        /// return.
        /// </summary>
        private static bool                         _initialized;
        /// <summary>
        /// Assigned in Initialize so every blend passes the same delegate instance instead of
        /// converting the method group again.
        /// </summary>
        private static Action                       _onAmplifySwitchComplete; // delegate created in Initialize
        private static Action<AmplifyColorBase>     _initializeAmplifyComponent;
        /// <summary>
        /// Holds the handle being blended away from until the switch completes.
        /// </summary>
        private static readonly Reference           previous            = Reference.CreateEmpty();
        private static readonly AmplifyReference    reference           = new AmplifyReference();

        #endregion
        #region Methods

        public static void Initialize()
        {
            // Repeat calls return here, so assets is built only once.
            if (_initialized) return;

            string[] filesToLoad = ResourceList.GetResourceList(Directory).Files;
            assets = new ResourceOptions[filesToLoad.Length];
            for (int i = 0, n = filesToLoad.Length; i < n; i++)
            {
                string file = filesToLoad[i];
                FilePathInfo pathInfo = new FilePathInfo(file);

                var resourceOptions = new ResourceOptions
                                          {
                                              uri = new AssetUri(Directory, pathInfo.file.AsText(), pathInfo.extension.AsText()),
                                              scheme = "res",
                                              systemType = typeof(Texture2D)
                                          };

                assets[i] = resourceOptions;
            }

            _initializeAmplifyComponent = InitializeAmplifyComponent;
            _onAmplifySwitchComplete    = OnAmplifySwitchComplete;
            _initialized                = true;
        }

        /// <summary>
        /// False when there is no main camera, no component, or the component is disabled.
        /// </summary>
        public static bool IsBlending
        {
            get
            {
                Camera mainCamera = Camera.main;
                if (mainCamera == null) return false;

                var amplifyComponent = mainCamera.TryComponent<AmplifyColorBase>();
                return amplifyComponent != null && amplifyComponent.enabled && amplifyComponent.IsBlending;
            }
        }

        public static void BlendTo(IResourceInfo handle, float seconds = 0.5f)
        {
            if (!_initialized) return;
            
            Camera mainCamera = Camera.main;
            if (mainCamera == null) return;
            
            // The initializer delegate passed here sets the component's quality level.
            var amplifyComponent = mainCamera.RequireComponent<AmplifyColorBase>(_initializeAmplifyComponent);
            if (amplifyComponent == null) return;
            // A request made during a running blend, or for the handle already active, is dropped
            // rather than queued.
            if (amplifyComponent.IsBlending) return;
            if (handle == reference.Active) return;

            // Captured before Active is reassigned, otherwise previous would get the new handle.
            previous.Active = reference.Active;
            reference.amplify = amplifyComponent;
            reference.seconds = seconds;
            reference.Active = handle;
        }

        public static void BlendToDefault()
        {
            if (!_initialized) return;
            // Unlike BlendTo, this skips the camera and blending checks and reuses the component
            // and seconds stored by the last BlendTo.
            reference.Active = null;
        }

        private static void OnAmplifySwitchComplete()
        {
            previous.Active = null;

            // A texture still active means a filter is showing, so the component must stay
            // enabled.
            if( reference.AsTexture2D() != null ) return;

            Camera mainCamera = Camera.main;
            if( mainCamera == null ) return;

            var amplifyComponent = mainCamera.TryComponent<AmplifyColorBase>();
            if( amplifyComponent != null ) amplifyComponent.enabled = false;
        }

        private static void InitializeAmplifyComponent( AmplifyColorBase instance )
        {
            // Mobile platforms get Mobile quality; all others get Standard.
            instance.QualityLevel = Application.isMobilePlatform ? AmplifyColor.Quality.Mobile : AmplifyColor.Quality.Standard;
        }

        #endregion
        #region NestedTypes

        private sealed class AmplifyReference : Reference
        {
            public AmplifyColorBase amplify;
            public float seconds;

            protected override void OnReferenceUpdate()
            {
                if (amplify == null) return;
                // Any other status leaves the camera's current grading untouched.
                switch (status)
                {
                    case ResourceStatus.Void:
                    case ResourceStatus.Success:
                        var texture = active.AsTexture2D();
                        // The completion delegate is what later clears previous and may disable
                        // the component again.
                        amplify.BlendTo(texture, seconds, AmplifyService._onAmplifySwitchComplete);
                        amplify.enabled = true;
                        break;
                }
            }
        }

        #endregion
    }
}
