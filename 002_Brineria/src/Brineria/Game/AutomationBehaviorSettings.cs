/*
 * Plain data holder of behavior settings tied to a mood: which actions are enabled, the
 * look-around chance, turn and movement speeds, and acceleration.
 */
using Brineria.Game.AI.Managers;

namespace Brineria.Game {
	#region MAIN_CLASS
	public class AutomationBehaviorSettings {
		public int uniqueID;
		public Mood mood;
		public bool canWalk;
		public bool canLookAround;
		public bool canWave;
		public bool canTalk;
		public bool canActionDecor;
		public float lookAroundChance;
		public float turnSpeed;
		public float walkSpeed;
		public float runSpeed;
		public float maxPossibleSpeed;
		public float acceleration;
	}
	#endregion
}
