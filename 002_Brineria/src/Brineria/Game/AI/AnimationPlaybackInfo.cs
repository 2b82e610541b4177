using System;
using System.Collections.Generic;

namespace Brineria.Game.AI
{
	/// <summary>
	/// One animator state an action (groupName) can play: the state and its clip, the value of
	/// the group's animator parameter that selects it (index), whether it loops, its tag and tags,
	/// and the items it hands around.
	/// </summary>
	[Serializable]
	public class AnimationPlaybackInfo
	{
		public string groupName;
		public string stateName;
		public string clipName;
		public int index;
		public bool loop;
		public bool instant;
		public string tag;
		public List<string> tags = new List<string>();
		public List<AnimationEventItemOperation> itemOperations = new List<AnimationEventItemOperation>();

		public bool HasTag(string value)
		{
			return tags != null && tags.Contains(value);
		}

		/// <summary>
		/// True for a state that goes with the other one (same tag); any state goes with none.
		/// </summary>
		public static bool Predicate(AnimationPlaybackInfo info, AnimationPlaybackInfo other)
		{
			return info != null && (other == null || info.tag == other.tag);
		}
	}
}
