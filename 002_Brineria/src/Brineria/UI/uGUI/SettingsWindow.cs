/*
 * Settings window with music, sound and notification toggles, policy, terms, support and about
 * links, the user id, the version, and a language chooser. Toggle clicks only change
 * SettingsService. The service's change callback marks the window dirty, and OnRepaint then reads
 * the values back into the switchers and labels. SwitchLanguageEvent from the language popup is
 * forwarded to the game context. Close is called with true from both the X button and the back
 * touch.
 */
using System;
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.UI.uGUI.Elements;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.UI.uGUI
{
    public class SettingsWindow : Brineria.UI.uGUI.uGUIWindow, IInjectable, IBackTouchReceiver
    {
        public readonly Links _ = new Links();
        protected Brineria.Game.SettingsService settingsService;
        protected Project.Game.Services.CyteraLinksService linksService;
        protected Project.Game.Services.LanguageService languageService;
        protected Brineria.Game.Controllers.NetworkController networkController;

        /// <summary>
        /// When this is false the language button is hidden. It is read only once, in OnInitialize.
        /// </summary>
        protected bool isLanguageEnabled = true;

        public SettingsWindow() { }

		protected override void OnInitialize()
		{
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            BRARIMEX.Utility.UnityTools.TrySetActive(_.LanguageButton.GameObject, isLanguageEnabled);

			var settings = settingsService;
			// Switchers are updated only on repaint, after the service reports a change, never
			// directly in the click handlers.
			settings.onSettigsChanged += SetDirty;

            // Each click flips the current value, so the row's shown state only matters for which
            // button receives the click.
            _.Music.onClick += () => {
                settings.SetMusicEnabled(!settings.MusicEnabled);
            };

            _.Sound.onClick += () => {
                settings.SetSoundEnabled(!settings.SoundEnabled);
            };

            _.Notifications.onClick += () => {
                settings.SetNotificationsEnabled(!settings.NotificationsEnabled);
            };

            // Policy, terms and support open through NetworkController.OpenURL. About calls
            // linksService.GoToAbout directly, and binding that method group needs linksService to
            // be set already at this point.
            _.PolicyButton.SubscribeClick(() => ProcessAppQuit(linksService.Policy));
            _.TermOfUseButton.SubscribeClick(() => ProcessAppQuit(linksService.TermOfUse));
            _.AboutLinkLabel.SubscribeClick(linksService.GoToAbout);
            _.SupportLinkLabel.SubscribeClick(() => ProcessAppQuit(linksService.Support));
            _.XButton.SubscribeClick(() => this.Close(true));
            _.LanguageButton.SubscribeClick(OpenLanguageSelector);

            // Language choice is handled outside this window: the popup's event goes to the game
            // context.
            _.LanguagePopup.Dispatcher.Subscribe<Brineria.Game.Commands.SwitchLanguageEvent>().To(Context.Game);

        }

        void OpenLanguageSelector()
        {
            // Shows the popup, then fills it with every LOCALES entry and marks the current
            // locale.
            BRARIMEX.Utility.UnityTools.Activate(_.LanguagePopup.gameObject, true);
            var locales = Project.Game.Services.LanguageService.LOCALES;
            _.LanguagePopup.SetData(locales, languageService.Locale);
        }

        private void ProcessAppQuit(string url)
        {
            networkController.OpenURL(url);
        }

        /// <summary>
        /// Fills the four service fields from the context. This must happen before OnInitialize,
        /// which uses settingsService and binds linksService.GoToAbout.
        /// </summary>
        public void Inject(IContext context)
        {
            context.AutoWire(ref linksService);
            context.AutoWire(ref languageService);
            context.AutoWire(ref settingsService);
            context.AutoWire(ref networkController);
        }


        protected override void OnRepaint()
        {
            base.OnRepaint();

            // The fixed labels are rewritten on every repaint, not once at initialization.
            LocalRenderStatic();

            // The notifications row is hidden when the service reports that local notifications
            // can't be received, and its state is only set while it is shown.
            bool canRecive = settingsService.CanReciveLocalNotifications;

            BRARIMEX.Utility.UnityTools.TrySetActive(_.Notifications, canRecive);
            if (canRecive)
            {
				_.Notifications.SetState(settingsService.NotificationsEnabled);
            }
            _.Music.SetState(settingsService.MusicEnabled);
            _.Sound.SetState(settingsService.SoundEnabled);

            _.uIdWidget.Value.SetText(TextService.SettingsWindow.UserId(GameService.ActivePlayer.OfflineID));
            var version = GameInfo.Version;
            // The version line is shown only when a version name exists, and then reads
            // GetVersionName(false).
            _.buildNumberWidget.SetVisible(version.HasVersionName);
            if (version.HasVersionName)
                _.buildNumberWidget.Value.SetText(TextService.SettingsWindow.Version(version.GetVersionName(false)));

            _.LanguageButton.Value.SetText(TextService.SettingsWindow.GetLanguageName(languageService.Locale));
            _.LanguageButton.Label.SetText(TextService.SettingsWindow.LanguageButton);

            // The flag sprite comes from the path "icons/flags/" plus the locale, so a locale code
            // X loads icons/flags/X.
            var uri = AssetUri.Parse("icons/flags/" + languageService.Locale);
            _.LanguageButton.FlagIcon.NextOverrideSprite(uri);

        }

		/// <summary>
		/// A back touch closes the window the same way as the X button.
		/// </summary>
		public void OnBackTouched()
		{
            this.Close(true);
		}

        public void LocalRenderStatic()
        {
            _.TitleLabel.SetText(TextService.SettingsWindow.Title);
            _.Music._.Label.SetText(TextService.SettingsWindow.MusicLabel);
            _.Sound._.Label.SetText(TextService.SettingsWindow.SoundLabel);
            _.Notifications._.Label.SetText(TextService.SettingsWindow.NotificationsLabel);
            _.PolicyButton.Label.SetText(TextService.SettingsWindow.PolicyButton);
            _.TermOfUseButton.Label.SetText(TextService.SettingsWindow.TermsButton);
            _.SupportLinkLabel.Label.SetText(TextService.SettingsWindow.SupportLink);
            _.AboutLinkLabel.Label.SetText(TextService.SettingsWindow.AboutLink);
        }


        public class Links : UILinksStore
        {
            public IUIText TitleLabel { get { return this.RequireCacheByObject<IUIText>("title-label", UIFactory.GetTextFunc); } }
            public Brineria.Game.UI.Symbols.AnimatedButton XButton { get { return this.RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("x-button"); } }
			public SettingsSwitcher Music { get { return this.RequireView<SettingsSwitcher>("music"); } }
			public SettingsSwitcher Sound { get { return this.RequireView<SettingsSwitcher>("sound"); } }
			public SettingsSwitcher Notifications { get { return this.RequireView<SettingsSwitcher>("notifications"); } }

            public Brineria.Game.UI.Symbols.AnimatedButton PolicyButton { get { return this.RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("policy-button"); } }
            public Brineria.Game.UI.Symbols.AnimatedButton TermOfUseButton { get { return this.RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("term-of-use-button"); } }

            public Brineria.Game.UI.Symbols.AnimatedButton SupportLinkLabel { get { return this.RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("support-link-button"); } }
            public Brineria.Game.UI.Symbols.AnimatedButton AboutLinkLabel { get { return this.RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("about-link-button"); } }

            public Brineria.Game.UI.Symbols.AnimatedButton uIdWidget { get { return this.RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("user-id-widget"); } }
            public Brineria.Game.UI.Symbols.AnimatedButton buildNumberWidget { get { return this.RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("build-number"); } }

            public LanguageButton LanguageButton { get { return this.RequireLinks<LanguageButton>("language-button"); } }
            public Project.Game.UI.uGUI.Windows.Settings.LanguagePopup LanguagePopup { get { return this.RequireView<Project.Game.UI.uGUI.Windows.Settings.LanguagePopup>("language-popup"); } }

		}

		/// <summary>
		/// Adds a flag image, found under the "flag-icon" child, to the animated button used for
		/// the language choice.
		/// </summary>
		public class LanguageButton : Brineria.Game.UI.Symbols.AnimatedButton
		{
            public UnityEngine.UI.ImageQuick FlagIcon { get { return RequireComponentByObject<UnityEngine.UI.ImageQuick>("flag-icon"); } }
		}

	}
}
