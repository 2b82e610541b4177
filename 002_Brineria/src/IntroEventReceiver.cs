/*
 * A MonoBehaviour that resolves promises waiting on command strings when OnSignal receives that
 * command. It also offers handlers that set the sun's time speed or hour, tween the hour, start a
 * greeting flow for a placed building, and fade the territory delimiter in or out.
 */
using System.Collections.Generic;
using System.Linq;
using Promises;
using BRARIMEX;
using UnityEngine;

public class IntroEventReceiver : MonoBehaviour {

	/// <summary>
	/// Static, so waits registered through WaitForCommand are shared by all instances.
	/// </summary>
	public static Dictionary<string, List<Promises.Deferred>> awaitedCommands = new Dictionary<string, List<Promises.Deferred>>();

	public static Promises.IPromise WaitForCommand(string command) {
		var deferred = awaitedCommands.TryGet(command);
		if (deferred == null) {
			awaitedCommands.Add(command, new List<Promises.Deferred>());
		}
		var promised = new Promises.Deferred();
		awaitedCommands[command].Add(promised);
		return promised;
	}

	void OnSignal (string command) {
		Debug.Log ("OnSignal received " + command);
		var found = awaitedCommands.TryGet(command);
		if (found == null) {
			return;
		}
		for (int i = 0; i < found.Count; i++) {
			found [i].Resolve ();
		}
		// Removed after resolving, so each promise fires once and a later wait needs a new signal.
		awaitedCommands.Remove (command);
	}

	void setdaytimespeed(float speed) {
		if (SunComponent.Instance == null) {
			return;
		}
		SunComponent.Instance.timeSpeed = speed;
	}

	void setdaytimehour(float hour) {
		if (SunComponent.Instance == null) {
			return;
		}
		SunComponent.Instance.Now = hour;
	}

	void setdaytimehourin(string split) {
		// Example: "18_2.5" sets hour 18 over 2.5; if either part fails to parse, nothing happens
		// and nothing is logged.
		string[] splitted = split.Split ('_');
		if (splitted.Length != 2) {
			Debug.LogError ("Value expected to consist of a string of two numbers delimited by _");
			return;
		}
		float hour = 0;
		float inTime = 0;
		if (float.TryParse (splitted [0], out hour) && float.TryParse (splitted [1], out inTime)) {
			Debug.Log (string.Format ("Setting daytime hour {0} in {1}", hour,inTime));
			setdaytimehourin (hour, inTime);
		}
	}

	void setdaytimehourin(float hour, float inTime) {
		SunComponent.TweenTime (inTime, hour).AsPromise ();
	}

	void letmypeoplego(int buildingID) {
		// FirstOrDefault gives null when no placed building has this ID, and then nothing is
		// started.
		var bld = BRARIMEX.ServiceLocation.Services.Get<CityBuilder.Managers.IBuildingManager> (null).PlacedBuildings.FirstOrDefault (x => x.PlayerBuildingEntity.ID == buildingID);
		if (bld != null) {
			var flow = new FlowMeetTheGreetingNPC(bld.PlayerBuildingEntity, Brineria.Game.CurrencyType.Coins);
			flow.AssignToBuilding (true);
		}
	}

	void setterritorydelimiteractive(bool active) {
		var t = TerritoryDelimiterManager.Mono;
		if (t == null) {
			return;
		}
		if (!active) {
			AlphaComponent.Fade (t.landPollBase, 1f, 0f, 0.5f, null, false);
		}
		else {
			AlphaComponent.Fade (t.landPollBase, 0f, 1f, 0.5f, null, false);
		}
	}
}
