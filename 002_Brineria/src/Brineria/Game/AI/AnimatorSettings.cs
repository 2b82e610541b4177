using System;
using System.Collections.Generic;
using Brineria.IO;

namespace Brineria.Game.AI
{
	/// <summary>
	/// For each animator controller, by name: its default state and the states each action can
	/// play.
	/// </summary>
	[ConfigPath("Resources/Settings/AnimatorSettings")]
	public class AnimatorSettings : ConfigFile<AnimatorSettings>
	{
		[Serializable]
		public class GroupInfo
		{
			public string groupName;
			public List<AnimationPlaybackInfo> states = new List<AnimationPlaybackInfo>();
		}

		[Serializable]
		public class AnimatorInfo
		{
			public string name;
			public string defaultState;
			public List<GroupInfo> groupInfos = new List<GroupInfo>();
		}

		public List<AnimatorInfo> animators = new List<AnimatorInfo>();

		public static AnimatorSettings Instance
		{
			get { return Lazy; }
		}

		public AnimatorInfo GetByName(string controllerName)
		{
			if (animators == null) return null;
			for (int i = 0; i < animators.Count; i++)
			{
				if (animators[i] != null && animators[i].name == controllerName)
					return animators[i];
			}
			return null;
		}

		/// <summary>
		/// The states of the action on this controller that pass the predicate (all when it is
		/// null); empty when the controller or action is unknown.
		/// </summary>
		public List<AnimationPlaybackInfo> GetPlaybackInfos(string controllerName, string actionType, Predicate<AnimationPlaybackInfo> predicate)
		{
			var result = new List<AnimationPlaybackInfo>();
			var info = GetByName(controllerName);
			if (info == null || info.groupInfos == null) return result;
			for (int i = 0; i < info.groupInfos.Count; i++)
			{
				var group = info.groupInfos[i];
				if (group == null || group.groupName != actionType || group.states == null) continue;
				for (int j = 0; j < group.states.Count; j++)
				{
					var state = group.states[j];
					if (state != null && (predicate == null || predicate(state)))
						result.Add(state);
				}
			}
			return result;
		}
	}
}
