/*
 * Stores the music, sound and notification toggles as player prefs and applies the audio toggles
 * by muting Fabric audio groups found under the FabricManager. Music stays muted while external
 * music is active, whatever the stored preference. The restriction and age checks decide whether
 * local notifications and news are allowed. Each setter ends by invoking onSettigsChanged.
 */
using System;
using System.Collections.Generic;
using Fabric;
using Brineria.Game.AI.Managers;
using Brineria.Game.Controllers;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;
using Behave.Runtime;
using Brineria.Game;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using static BRARIMEX.EventList;

namespace Brineria.Game {
	public class SettingsService : PlayerAwareService {
		/// <summary>
		/// Starts as an empty delegate so that the setters can invoke it when nothing has
		/// subscribed.
		/// </summary>
		public System.Action onSettigsChanged = () => {};

		protected INativeActivity nativeActivity;
		/// <summary>
		/// Null means not yet known; IsRestrictedUser fills it the first time the native activity
		/// returns a value.
		/// </summary>
		protected bool? isRestrictedProfile;

		/// <summary>
		/// Stored as 1 or 0; the getters default to 1, so every toggle is on until set.
		/// </summary>
		protected PlayerPref<int> music            = new PlayerPref<int>("music_enabled");
		protected PlayerPref<int> sound            = new PlayerPref<int>("sound_enabled");
		protected PlayerPref<int> notifications    = new PlayerPref<int>("notifications_enabled");

		/// <summary>
		/// Names of child transforms under the FabricManager; AudioGroups looks up both arrays, and
		/// SetEnabled mutes them as two sets.
		/// </summary>
		private static readonly string[] musicMixers = {
			"mx", 
			"sfx/ambiences",
			"music-temp"
		};
		private static readonly string[] sfxMixers = {
			"ui",
			"vo",
			"sfx"
		};

		protected bool hasExternalMusic;

		public bool CanReciveLocalNotifications {
			get {
				if (player == null) { return false; }
				if (player.Age == PlayerAge.Kid) { return false; }
				if (IsRestrictedUser) { return false; }
				return true;
			}
		}

		/// <summary>
		/// Reports false while the native activity is missing or returns null, and asks again on
		/// the next read; once a value is known, it is cached.
		/// </summary>
		public bool IsRestrictedUser {
			get {
				if (isRestrictedProfile != null) { return isRestrictedProfile.Value; }
				if (nativeActivity != null) { isRestrictedProfile = nativeActivity.IsRestrictedBrowserProfile; }
				if (isRestrictedProfile != null) { return isRestrictedProfile.Value; }
				return false;
			}
		}

		public bool CanShowNews {
			get {
				if (player == null) { return false; }
				if (player.Age == PlayerAge.Kid) { return false; }
				if (player.Tutorial.IsPrimaryTutorial()) { return false; }
				if (IsRestrictedUser) { return false; }
				return true;
			}
		}


		//--- SETTINGS -----------
		public bool MusicEnabled {
			get { return music.GetValue(1) == 1; }
			protected set { music.SetValue(value ? 1 : 0); }
		}
		public bool SoundEnabled {
			get { return sound.GetValue(1) == 1; }
			protected set { sound.SetValue(value ? 1 : 0); }
		}

		public bool NotificationsEnabled {
			get { return notifications.GetValue(1) == 1; }
		}

		public override void Inject(IContext context) {
			base.Inject(context);
			context.AutoWire(ref nativeActivity);
		}



		/// <summary>
		/// The preference keeps the requested value, but the mixers are muted while external music
		/// is active: enabling music with external music on stores 1 and still mutes them.
		/// </summary>
		public void SetMusicEnabled(bool isEnabled) {
			MusicEnabled = isEnabled;

			isEnabled &= !hasExternalMusic;
			SetEnabled(musicMixers, isEnabled);

			onSettigsChanged();
		}

		public void SetSoundEnabled(bool isEnabled) {
			SoundEnabled = isEnabled;
			SetEnabled(sfxMixers, isEnabled);
			onSettigsChanged();
		}

		/// <summary>
		/// An existing LocalNotificationsController is asked to validate after the change.
		/// </summary>
		public void SetNotificationsEnabled(bool isEnabled) {
			notifications.SetValue(isEnabled ? 1 : 0);

			LocalNotificationsController lnc = Context.app.GetObject<LocalNotificationsController>();
			lnc?.Validate();
			
			onSettigsChanged();
		}


		/// <summary>
		/// Names with no matching group are skipped; for an AudioComponent, its Unity AudioSource
		/// is muted as well as the Fabric group.
		/// </summary>
		public void SetEnabled(IList<string> prefixes, bool isEnabled) {
			IDictionary<string, Fabric.Component> groups = AudioGroups;

			for (int i = 0, count = prefixes.Count; i < count; i++) {
				string mixer = prefixes[i];

				if (groups != null && groups.TryGetValue(mixer, out Fabric.Component group)) {
					if (group is Fabric.AudioComponent audioComponent && audioComponent.AudioSource != null) {
						audioComponent.AudioSource.mute = !isEnabled;
					}

					group.Mute = !isEnabled;
				}
			}
		}

		private IDictionary<string, Fabric.Component> _audioGroups;

		/// <summary>
		/// Built lazily from both mixer lists. With no FabricManager it returns null and tries
		/// again next time; once built, the dictionary is cached even if some groups were not
		/// found.
		/// </summary>
		private IDictionary<string, Fabric.Component> AudioGroups {
			get {
				if (_audioGroups != null) { return _audioGroups; }
				using (DynamicArray<string> groupNames = DynamicArray<string>.Get()) {
					groupNames.AddRange(musicMixers);
					groupNames.AddRange(sfxMixers);

					FabricManager manager = FabricManager.Instance;
					if (manager == null) { return _audioGroups; }
					UnityEngine.Transform transform = manager.transform;
					_audioGroups = new Dictionary<string, Fabric.Component>();

					for (int i = 0; i < groupNames.size; i++) {
						string name = groupNames.array[i];
						UnityEngine.Transform group = transform.Find(name);
						if (group == null) { continue; }

						Fabric.Component component = group.GetComponent<Fabric.Component>();
						if (component != null) { _audioGroups[name] = component; }
					}
				}

				return _audioGroups;
			}
		}

		/// <summary>
		/// Applies the stored preferences to the mixers again, which takes in any change to
		/// hasExternalMusic.
		/// </summary>
		public void ResetSoundBySettings() {
			SetMusicEnabled(MusicEnabled);
			SetSoundEnabled(SoundEnabled);
		}

		public void ExernalMusicIsActive(bool isExternalMusicActive) {
			hasExternalMusic = isExternalMusicActive;
			ResetSoundBySettings();
		}
	}
}
