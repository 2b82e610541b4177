/*
 * Base NPC behaviour that turns per-frame Update calls into a Tick at most once every tickDelay
 * seconds, and offers one restartable delayed callback through Wait. Subclasses override Tick and
 * call Wait.
 */
using System;
using System.Collections;
using Brineria.Game.Waypoints;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.AI
{
    public class NPCBase : MonoBehaviour
    {
		protected WaypointManager waypointManager;

		protected float tickDelay = 1f;
		public bool IsDespawning;
		public bool IsBusy;

    	public event Action OnDespawn = () => {};
		public event Action OnDestruction = () => {};
		
		protected float nextTickAt;

		protected virtual void Awake() {
			waypointManager = Services.Get<WaypointManager> ();
		}

		protected IEnumerator waitEnumerator;
		protected virtual void Update() {

			var now = Time.time;
			if (now < nextTickAt)
				return;

			// The next tick is scheduled from the current time, not from the old nextTickAt, so a
			// long frame delays later ticks rather than firing catch-up ticks.
			nextTickAt = now + tickDelay;

			Tick ();
		}

		protected virtual void Tick() {
			
		}
		
		IEnumerator _wait(float seconds, Action callback) {
			yield return new WaitForSeconds(seconds);
			if(!enabled) {
				yield break;
			}

			callback();
		}
		
		protected void Wait(float seconds, Action callback) {
			if(!enabled) {
				return;
			}
			
			// Only one wait is pending at a time, so starting a new wait cancels the previous
			// callback.
			if(waitEnumerator != null) {
				StopCoroutine(waitEnumerator);
			}
			
			StartCoroutine(waitEnumerator = _wait(seconds, callback));
		}
		
		protected virtual void OnDestroy() {
			OnDestruction();
		}
    }
}
