/*
 * Maps an NPC gender, and optionally a gender plus an emotion, to a Unity animator controller,
 * using lists serialized on this config. Each getter turns its list into a lookup dictionary on
 * first call and keeps it, so edits to the lists after that are not seen. GetMoodAnimator falls
 * back to GetDefaultAnimator, which falls back to the Male entry.
 */
using System.Collections.Generic;
using Brineria.IO;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.AI
{
	[ConfigPath("Resources/Settings/MecanimControllerConfig")]
	public class MecanimControllerConfig : ConfigFile<MecanimControllerConfig>
	{
		[System.Serializable]
		public class GenderAnimatorEntry
		{
			public NpcGender gender;
			public RuntimeAnimatorController controller;
		}

		[System.Serializable]
		public class MoodAnimatorEntry
		{
			public EmotionType emotion;
			public RuntimeAnimatorController controller;
		}

		[System.Serializable]
		public class GenderMoodEntry
		{
			public NpcGender gender;
			public List<MoodAnimatorEntry> moods;
		}

		public List<GenderAnimatorEntry> defaultAnimators;
		/// <summary>
		/// Built from defaultAnimators on the first GetDefaultAnimator call; null until then.
		/// </summary>
		private Dictionary<NpcGender, RuntimeAnimatorController> _defaultAnimators;

		public List<GenderMoodEntry> moodAnimators;
		private Dictionary<NpcGender, Dictionary<EmotionType, RuntimeAnimatorController>> _moodAnimators;

		public RuntimeAnimatorController GetDefaultAnimator(NpcGender gender)
		{
			if (_defaultAnimators == null)
			{
				_defaultAnimators = new Dictionary<NpcGender, RuntimeAnimatorController>();

				// If two entries share a gender, the later one in the list wins.
				foreach (var entry in defaultAnimators)
					_defaultAnimators[entry.gender] = entry.controller;
			}
			// A gender with no controller gets the Male controller; if Male is missing too, the
			// result is null.
			return _defaultAnimators.TryGet(gender) ?? _defaultAnimators.TryGet(NpcGender.Male);
		}

		public RuntimeAnimatorController GetMoodAnimator(NpcGender gender, EmotionType emotion)
		{
			if (_moodAnimators == null)
			{
				_moodAnimators = new Dictionary<NpcGender, Dictionary<EmotionType, RuntimeAnimatorController>>();

				foreach (var entry in moodAnimators)
				{
					var dictionary = new Dictionary<EmotionType, RuntimeAnimatorController>();
					foreach (var mood in entry.moods)
						dictionary[mood.emotion] = mood.controller;

					// A repeated gender replaces the earlier inner dictionary rather than merging
					// its moods into it.
					_moodAnimators[entry.gender] = dictionary;
				}
			}

			RuntimeAnimatorController controller = null;

			var animators = _moodAnimators.TryGet(gender);
			if (animators != null)
			{
				// Specific mood
				controller = animators.TryGet(emotion);
			}
			// Also reached when the gender has moods but not this emotion. For example, Female
			// with Angry, where Female lists only Happy, returns the Female default or else the
			// Male one.
			if (controller == null)
			{
				// Fall back to default
				controller = GetDefaultAnimator(gender);
			}
			return controller;
		}
	}
}
