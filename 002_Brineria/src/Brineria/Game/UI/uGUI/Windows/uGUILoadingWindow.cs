using Brineria.Game.Events;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.uGUI.Elements;
using Project.Game.Services;
using Project.Game.UI.uGUI.Elements;
using BRARIMEX;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class uGUILoadingWindow : uGUIElement, IEventInjection
    {
        protected const string DEFAULT_LOGO = "en";

        protected LanguageService languageService;

        /// <summary>
        /// Stays "en" if no language service has been injected by the time OnInitialize runs.
        /// </summary>
        protected string logoName = DEFAULT_LOGO;

        public readonly Links _ = new Links();

        protected override void OnInitialize()
        {
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            logoName = DetectLogoName();

            UIExtensions.SetText(_.CyteraCopyright, TextService.LoadingScreen.CyteraCopyright);

            // debug
            UnityEngine.Debug.Log("uGUILoadingWindow >> locale >> remap logo for following:" + logoName);
        }

        public void Inject(IContext context)
        {
            context.AutoWire(ref languageService);
        }

        public void InjectEvents(IEventDispatcher eventDispatcher)
        {
            eventDispatcher.Tie<LoadingEvent>(LoadingEvent.VIEW_PROGRESS, OnLoadingProgress);
        }

        protected string DetectLogoName()
        {
            if (languageService == null)
            {
                return DEFAULT_LOGO;
            }

            // The upper-cased system language, language ID and region are only logged; the logo
            // name returned is the service's Locale.
            string systemLang = languageService.SystemLangRaw.ToUpper();
            string systemLangId = languageService.SystemLangIDRaw.ToUpper();
            string systemRegion = languageService.SystemRegionRaw.ToUpper();

            // debug
            UnityEngine.Debug.Log("uGUILoadingWindow >> locale >> lang:" + systemLang);
            UnityEngine.Debug.Log("uGUILoadingWindow >> locale >> langID:" + systemLangId);
            UnityEngine.Debug.Log("uGUILoadingWindow >> locale >> region:" + systemRegion);

            return languageService.Locale;
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            // With the default name this resolves to "main-logo/en".
            var uri = AssetUri.Parse("main-logo/" + logoName);

            GameResources.NextOverrideSprite(_.MoanaLogo, uri);
        }

        private void OnLoadingProgress(LoadingEvent e)
        {
            // Each VIEW_PROGRESS event updates both the bar fill and its label, with the event
            // name passed through Lang.GetText.
            _.Progress.SetNormalizedProgress(e.progress);

            UIExtensions.SetText(_.Progress.Label, Lang.GetText(e.name));
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Refreshed every frame. The milliseconds value is scaled by 0.001 to seconds and
            // shown with two decimals, so 750 shows as 0.75.
            UIExtensions.SetText(_.LoadingTime, (Main.timeOfLoading.Milliseconds * 0.001f).ToString("N2"));
        }

        public class Links : UILinksStore
        {
            public FilledProgressBar Progress => RequireLinks<FilledProgressBar>("progress");
            public IUIText LoadingTime => RequireCacheByObject<IUIText>("loading-time-txt", UIFactory.GetTextFunc);
            public IUIText CyteraCopyright => RequireCacheByObject<IUIText>("cytera-copyright", UIFactory.GetTextFunc);
            public ImageQuick MoanaLogo => GetComponentByObject<ImageQuick>("moana-logo");
        }
    }
}
