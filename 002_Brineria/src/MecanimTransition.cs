/*
 * Maps an Activity to the action name used by the Mecanim animation player. Activities without
 * their own animation, and values not listed, map to idle.
 */
using Brineria.Game.AI;
using UnityEngine;

public static class MecanimTransition {
	public static string FromActivity(Activity activity) {
		switch(activity) {
			case Activity.Stand:
				return "idle";
			case Activity.Walk:
				return "walk";
			// Cases that break fall through to the final return, so they also give idle, as
			// unlisted values do through default.
			case Activity.Sit:
				break;
			case Activity.Greet:
				return "greet";
			case Activity.LookAround:
				break;
			case Activity.Angry:
				break;
			case Activity.Talk:
				break;
			case Activity.Happy:
				break;
			case Activity.SitEat:
				break;
			case Activity.BeingDragged:
				break;
			case Activity.WaitingForEndOfBuildingOperation:
				break;
			case Activity.ProfessionalWaitingForItems:
				break;
			case Activity.Throw:
				return "throwitem";
			case Activity.Catch:
				return "catchitem";
			case Activity.YeahJump:
				return "yeah";
			case Activity.NeedItem:
				return "needitem";
			case Activity.Okay:
				return "okay";
			case Activity.Run:
				return "run";
			case Activity.JetpackUp:
				return "jetpackliftoff";
			case Activity.JetpackDown:
				return "jetpacklanding";
			case Activity.Saw:
				break;
			case Activity.ParachuteFly:
				break;
			case Activity.JumpFromRoof:
				break;
			case Activity.ParachuteLanding:
				break;
			// Affirmative uses the okay animation, so both activities play the same group.
			case Activity.Affirmative:
				return "okay";
			case Activity.PutOnParachute:
				break;
			case Activity.Jackhammer:
				break;
			case Activity.Hammer:
				break;
			default:
				return "idle";
		}

		return "idle";
	}
}
