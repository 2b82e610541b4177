/*
 * A pet wanders the pedestrian waypoint graph one hop at a time. Tick calls Wander, which picks a
 * neighbouring waypoint and hands it to PetEngine with OnArrive as the arrival callback; moving
 * stays true until that callback runs. Each arrival joins a short trail used to avoid
 * backtracking. Once at least five steps have been taken and the pet is off the road, there is a
 * one-in-five chance it stands still for four seconds before wandering again. Repulsion areas fade
 * the pet out and back in through the InRepulsion property.
 */
using System;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.Waypoints;
using BRARIMEX;
using BRARIMEX.Extensions;
using System.Collections.Generic;
using UnityEngine;

namespace Brineria.Game.AI {
	public class PetAI : NPCBase, IRepulsionAlphaClient {
		[SerializeField][EnumFlags]
		public WaypointType travelMask;
		[SerializeField][EnumFlags]
		public WaypointType prohibitedMask = WaypointType.Portal;
		private PetAI.Activity activity;
		private PetEngine engine;
		private Animation anim;
		public bool moving;
		public bool isBusy;
		public List<Waypoint> trail = new List<Waypoint>();
		/// <summary>
		/// Keeps only the latest StepsBeforeAct (5) waypoints: adding a sixth drops the oldest one.
		/// </summary>
		private void TrailAdd(Waypoint wp) {
			trail.Add(wp);
			while (trail.Count > StepsBeforeAct) {
				trail.RemoveAt(0);
			}
		}
		private const int StepsBeforeAct = 5;
		private int steps;
		protected override void Awake() {
			base.Awake();
			engine = GetComponent<PetEngine>();
			// Each pet gets its own top speed between 3 and 5.
			engine.maxSpeed = UnityEngine.Random.Range(3f, 5f);
			var alpha = AlphaComponent.Require(gameObject);
			alpha.shadowPolicy = AlphaComponent.ShadowPolicy.MoreZero;
		}
		private void Start() {
			anim = GetComponentInChildren<Animation>();
			AlphaComponent.Fade(transform.root.gameObject, 0f, 1f, .3f);
		}
		protected override void Tick() {
			Wander();
		}
		void Wander() {
			// Only one hop is in flight at a time, and isBusy also blocks wandering during a stand
			// pause.
			if (moving || isBusy) {
				return;
			}
			var wp = GetAdjacentWaypoint(); 
			if (wp == null) {
				return;
			}
			SwitchActivity(Activity.Walk);
			engine.SetPath(wp, null, OnArrive);
			moving = true;
		}
		Waypoint GetAdjacentWaypoint() {
			var currentWaypoint = GetNearestWaypoint();
			if (currentWaypoint == null) {
				return null;
			}
			// A pet more than about 0.32 units (the square root of 0.1) from its nearest waypoint
			// first walks back onto that waypoint before choosing a neighbour.
			if ((currentWaypoint.position - transform.position).sqrMagnitude > .1f) {
				return currentWaypoint;
			}
			var list = waypointManager.GetAdjancentWaypoints(currentWaypoint);
			// Walks the list backwards so RemoveAt does not shift entries that have not been
			// checked yet.
			for (int i = list.Count - 1; i >= 0; --i) {
				var wp = list[i];
				bool remove = false;
				// A nonzero travelMask requires a shared flag, a nonzero prohibitedMask rejects
				// any shared flag (Portal by default), and the waypoint's owner must be a road
				// building.
				remove |= travelMask != 0 && ((travelMask & wp.Type) == 0);
				remove |= prohibitedMask != 0 && ((prohibitedMask & wp.Type) != 0);
				remove |= wp.Owner == null || !(wp.Owner.Building is IPlacingRoad); //Practically only the bridge,
				if (remove) {
					list.RemoveAt(i);
				}
			}
			if (list.Count == 0) {
				return null;
			}
			Waypoint r;
			if (list.Count > 1) {
				// With several candidates, waypoints not on the recent trail are preferred; when
				// that yields null, any candidate is taken.
				var avoided = list.GetRandom(x => !trail.Contains(x));
				r = avoided ?? list.GetRandom();
			} else {
				r = list[0];
			}
			return r;
		}

		private void OnArrive(Waypoint wp) {
			TrailAdd(wp);
			moving = false;
			++steps;

			if (CanDoSomeAction(wp)) {
				DoSomeAction(wp);
			} else {
				// Calling Wander directly starts the next hop at once instead of waiting for the
				// next Tick.
				Wander();
			}
		}

		private bool CanDoSomeAction(Waypoint wp) {
			if (wp.IsOnRoad) {
				return false;
			}
			if (steps < StepsBeforeAct) {
				return false;
			}
			// A 20% chance on each eligible arrival.
			return UnityEngine.Random.value < .2f;
		}

		private void DoSomeAction(Waypoint wp) {
			steps = 0;
			moving = false;
			isBusy = true;
			// Clears the engine's queue; isBusy stays true until the Wait callback releases it.
			engine.CancelPath();
			SwitchActivity(Activity.Stand);
			Wait(4f, () => {
				isBusy = false;
				Wander();
			});
		}

		Waypoint GetNearestWaypoint() {
			return waypointManager.FindNearestWaypoint(transform.position, WaypointsLayerCode.Pedestrian, travelMask, prohibitedMask);
		}

		void SwitchActivity(Activity value) {
			// Skipping an unchanged activity keeps CrossFade from restarting the clip on every
			// hop.
			if (activity == value) {
				return;
			}
			activity = value;
			switch (value) {
			case Activity.Walk:
				anim["walk"].wrapMode = WrapMode.Loop;
				anim["walk"].speed = 1f;
				anim.CrossFade("walk");
				break;
			// Every value except Walk (Stand, None, Sit) plays "stand".
			default:
				anim["stand"].wrapMode = WrapMode.Loop;
				anim["stand"].speed = 1f;
				anim.CrossFade("stand");
				break;
			}
		}

		#region IRepulsionAlphaClient implementation
		public bool CanBeRepulsed {
			get {
				return canBeRepulsed;
			} set {
				canBeRepulsed = value;
			}
		}

		public bool InRepulsion {
			get {
				return inRepulsion;
			} set {
				if (inRepulsion == value) {
					return;
				}
				inRepulsion = value;
				// Fades to 0 when entering repulsion and back to 1 when leaving, over 0.2 seconds;
				// unchanged values start no fade.
				AlphaComponent.Begin(gameObject, value ? 0f : 1f, .2f);
			}
		}
		#endregion
		protected bool canBeRepulsed = true;
		protected bool inRepulsion = false;

		private enum Activity {
			None,
			Stand,
			Walk,
			Sit,
		}

		public virtual void Reset() {
			IsDespawning = false;
			IsBusy = false;
			// The `this` check skips StopCoroutine once the Unity object has been destroyed.
			if (this && waitEnumerator != null) {
				StopCoroutine(waitEnumerator);
			}
			moving = false;
		}
	}
}
