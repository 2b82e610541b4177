/*
 * Serializable description of one animation setup, with its controller, avatar, model, gender,
 * mood and walk speed multiplier, plus a tag set.
 */
using System;
using Brineria.Game.AI.Managers;

namespace Brineria.Game {
	#region MAIN_CLASS
	[Serializable]
	public class AutomationAnimationSettings : IHaveTags {
		public string name;
		public int uniqueID;
		public string animatorControllerName;
		public string avatarName;
		public string model;
		public NpcGender gender;
		public Mood mood;
		public float walkSpeedMultiplier;
		public ObjectWithTags tags = new ObjectWithTags();

		public IObjectWithTags Tags { get { return tags; } }

		/// <summary>
		/// Prints only gender and mood, separated by a space; name and uniqueID are left out.
		/// </summary>
		public override string ToString() {
			return gender + " " + mood;
		}
	}
	#endregion
}
