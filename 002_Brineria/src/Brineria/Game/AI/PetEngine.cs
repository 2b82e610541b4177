/*
 * Moves the pet in a straight line toward queued waypoints every frame, speeding up by
 * acceleration until it reaches the lower of maxSpeed and speedLimit. A reached waypoint is
 * dequeued: onVisit fires for intermediate points and onArrive for the last one. SetPath replaces
 * both the queue and the callbacks. Teleport resets the AI and the engine before moving the
 * transform, and the random teleport fades the pet out, moves it, then fades it back in.
 */
using System;
using System.Collections;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Buildings.Data;
using Brineria.Game.Waypoints;

using UnityEngine;
using System.Collections.Generic;

namespace Brineria.Game.AI {
	public class PetEngine : MonoBehaviour, IEngine {
		public float maxSpeed = 10f;
		public float speedLimit = 10f;
		public float acceleration = 2f;
		public float turnSpeed = 10f;
		public float speed;
		public bool stopped;
		public bool isTeleporting;
		private Queue<Waypoint> path = new Queue<Waypoint>();
		private Action<Waypoint> onVisit;
		private Action<Waypoint> onArrive;
		private Vector3 cp;
		private Vector3 delta;
		public Vector3 dir;
		/// <summary>
		/// The waypoint currently being approached; it is peeked from the queue and only dequeued
		/// when reached.
		/// </summary>
		private Waypoint order;
		protected PetAI ai;
		protected void Awake() {
			ai = GetComponent<PetAI>();
		}
		protected void Update() {
			Move(Time.deltaTime);
		}
		public void Reset() {
			isTeleporting = false;
			order = null;
            CancelPath();
			Go();
		}
		private void Move(float dt) {
			if (stopped) {
				return;
			}
			if (order == null) {
				if (path.Count < 1) {
					return;
				}
				order = path.Peek();
			}
			cp = transform.position;
			delta = order.position - cp;
			dir = delta.normalized;
			// Read before accelerating: if the pet was nearly stopped (below 0.1), it snaps to
			// face its target instead of turning gradually.
			bool slowing = speed < .1f;

			// Example: speed 0, acceleration 2, dt 0.5 gives 1, and the result is capped by the
			// lower of the two limits.
			speed = Mathf.Min(speed + acceleration * dt, maxSpeed, speedLimit);
			var amt = speed * dt;
			var visited = false;
			var magnitude = delta.magnitude;
			// Clamps the final step so the pet lands exactly on the waypoint: if the waypoint is
			// 0.3 away and the step is 0.5, it moves 0.3 and counts as visited.
			if (magnitude < amt) {
				amt = magnitude;
				visited = true;
			}
			transform.Translate(dir * amt);
			if (visited) {
				path.Dequeue();
                // The head is already dequeued, so any remaining points mean this was an
                // intermediate visit; otherwise it was the final arrival.
                if (path.Count > 0) {
                    if (onVisit != null && order != null) {
                        onVisit(order);
                    }
                } else {
                    if (onArrive != null && order != null) {
                        onArrive(order);
                    }
                }
				// Cleared so that the next frame peeks the new head of the queue.
				order = null;
				return;
			}
			var xz = new Vector3(delta.x, 0f, delta.z);
			// The direction is flattened to XZ so the pet stays upright; a zero vector has no look
			// direction, so identity is used.
			var to = xz != Vector3.zero ? Quaternion.LookRotation (xz.normalized, Vector3.up) : Quaternion.Euler (Vector3.zero);
			if (slowing) {
				transform.rotation = to;
			} else {
				// Example: turnSpeed 10 at dt 0.016 covers 16% of the remaining turn in this
				// frame.
				transform.rotation = Quaternion.Slerp (transform.rotation, to, turnSpeed * dt);
			}
		}

		public void Brake() {
			speed = 0f;
		}
		public void Go() {
			stopped = false;
		}
		public void Stop() {
			stopped = true;
			speed = 0f;
		}

		/// <summary>
		/// Leaves the callbacks in place, so only the route is dropped.
		/// </summary>
		public void CancelPath() {
			path.Clear();
			order = null;
        }

        public void AppendPath(Waypoint point) {
            path.Enqueue(point);
        }

        public void SetPath(List<Waypoint> points, Action<Waypoint> onVisit, Action<Waypoint> onArrive) {
            this.onVisit = onVisit;
			this.onArrive = onArrive;
			path.Clear();
			order = null;
			for (int i = 0; i < points.Count; ++i) {
				Waypoint wp = points[i];
                AppendPath(wp);
            }
        }
		
		public void SetPath(Waypoint point, Action<Waypoint> onVisit, Action<Waypoint> onArrive) {
            this.onVisit = onVisit;
			this.onArrive = onArrive;
			path.Clear();
			order = null;
			AppendPath(point);
        }

		public void TeleportToRandomPlace(Predicate<Waypoint> match = null) {
			var spawner = Spawner.Mono;
			if (spawner == null) {
				return;
			}
			var pt = spawner.GetRandomPedestrianSpawnPoint(match);
			if (pt == null) {
				return;
			}
			StartCoroutine(RandomTeleportRoutine(pt));
		}

		IEnumerator RandomTeleportRoutine(Waypoint point, bool stop = true) {
			if (stop) {
				ai.Reset();
				Reset();
			}
			// The sequence is a 0.3 second fade-out, the position change, then a 0.3 second
			// fade-in.
			isTeleporting = true;
			AlphaComponent.Fade(gameObject, 1f, 0f, .3f);
			yield return new WaitForSeconds(.3f);
			Teleport(point);
			AlphaComponent.Fade(gameObject, 0f, 1f, .3f);
		}

		/// <summary>
		/// Resets the AI and the engine first, so no old path or wait carries over to the new
		/// position.
		/// </summary>
		public void Teleport(Waypoint wp) {
			ai.Reset();
			Reset();
			transform.position = wp.position;
		}
	}
}
