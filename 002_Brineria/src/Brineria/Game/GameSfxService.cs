/*
 * Keeps the settings' external-music flag in step with a detected music player. Settings are
 * injected first; AfterPropertiesSet then subscribes to application pause. Pausing marks external
 * music as active, and resuming runs detection again. Dispose unsubscribes only on explicit
 * disposal.
 */
using System;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
    public class GameSfxService : TinyDisposableObject, IInjectable, IInitializingService, IService
    {
        protected SettingsService settings;

        public GameSfxService()
        { }

        public void Inject(IContext context)
        {
            context.AutoWire(ref settings);
        }

        public void AfterPropertiesSet(IContext context)
        {
            Runtime.Main.OnPause += OnPauseApplication;
        }

        public void UpdateExternalMusicStatus()
        {
            try
            {
                // If detection throws, the flag falls back to inactive and the exception is
                // logged.
                bool isActive = DetectMusicPlayer.Detect();
                settings.ExernalMusicIsActive(isActive);
            }
            catch (Exception e)
            {
                settings.ExernalMusicIsActive(false);
                UnityEngine.Debug.LogException(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // On the finalizer path (disposing false) the pause event is left untouched.
            if (!disposing)
            {
                return;
            }
            Runtime.Main.OnPause -= OnPauseApplication;
        }
        
        private void OnPauseApplication(bool pause)
        {
            if (pause)
            {
                // While paused the flag is set to true without running detection.
                settings.ExernalMusicIsActive(true);
            }
            else
            {
                UpdateExternalMusicStatus();
            }
        }
    }
}
