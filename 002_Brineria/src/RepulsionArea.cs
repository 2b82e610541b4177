/*
 * Trigger volumes hide whatever overlaps them. Colliders that pass targetSelector are faded out,
 * through InRepulsion for repulsion clients or directly otherwise, and restored on exit or
 * Dispose. An area is either a sphere of radius 7 around a people view or a box around a building.
 * A static map keyed by that view or building keeps one area per key and disposes the old area on
 * reassignment. Tracking works per collider and per root object, so an object with several
 * colliders fades once and is restored only when its last collider leaves.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.AI;
using Brineria.Game.Data;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Promises;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings;
using CityBuilder.Managers;
using BRARIMEX;
using Brineria.Game;
using CityBuilder.Buildings.Wrappers;
using UnityEngine;

public class RepulsionArea : MonoBehaviour, IDisposable {
	/// <summary>
	/// Created by the first instance's Awake; Remove and RemoveAll do nothing before that.
	/// </summary>
	static Dictionary<object, RepulsionArea> map;

	/// <summary>
	/// Create and the specified peopleView.
	/// </summary>
	/// <param name="peopleView">People view.</param>
	/// <param name="predicate">Predicate.</param>
	public static RepulsionArea Create(PeopleView peopleView, Predicate<Collider> predicate = null) {
		var go = new GameObject("#repulsionArea#");
		var controlFactory = go.AddComponent<RepulsionArea>();
		controlFactory.targetSelector = predicate ?? TargetNPC;
		const float radius = 7f;
		var pos = peopleView.transform.position;
		go.transform.position = pos;

		//create the rigidbody
		var rigidbody = go.AddComponent<Rigidbody>();
		// The kinematic rigidbody lets Unity report trigger contacts without physics moving the
		// area.
		rigidbody.isKinematic = true;

		//create the sensor
		var sensor = go.AddComponent<SphereCollider>();
		sensor.radius = radius;
		sensor.isTrigger = true;

		// Colliders already inside at creation would get no OnTriggerEnter, so they are fed in by
		// hand.
		var initial = Physics.OverlapSphere(pos, radius);
		foreach (var item in initial) {
			controlFactory.OnTriggerEnter(item);
		}

		Assign(peopleView, controlFactory);
		return controlFactory;
	}

	/// <summary>
	/// Create and the specified entity.
	/// </summary>
	/// <param name="entity">Entity.</param>
	/// <param name="coverage">Coverage.</param>
	/// <param name="predicate">Predicate.</param>
	public static RepulsionArea Create(PlayerBuilding entity, RepulsionAreaCoverage coverage = 0, Predicate<Collider> predicate = null, Vector3? sizeOffset = null) {
		var go = new GameObject("#repulsionArea#");
		var controlFactory = go.AddComponent<RepulsionArea>();
		controlFactory.targetSelector = predicate ?? TargetNPC;
		var document = UIBuildingControl.ByEntity(entity);
		// Returns null when the entity has no building control.
		if (document == null) {
			return null;
		}
		var bounds = document.GetBounds();
		go.AddComponent<Rigidbody>().isKinematic = true; //add the rigidbody
		var sensor = go.AddComponent<BoxCollider>(); //create the sensor
		if (coverage == RepulsionAreaCoverage.Front) {
			// Front grows the box by one cell along the building's forward axis and shifts its
			// centre half a cell, so the extra space lies only in front: with a cell size of 1
			// facing +z, size.z grows by 1 and the centre moves 0.5.
			var forward = document.transform.forward * GridManager.CellSize; //one size further than inscribed
			sensor.center = bounds.center + (forward * .5f);
			// Forward can point along a negative axis, but box sizes must be positive.
			forward = new Vector3(Mathf.Abs(forward.x), Mathf.Abs(forward.y), Mathf.Abs(forward.z)); //fix the axis
			sensor.size = bounds.size + forward;
		} else if (coverage == RepulsionAreaCoverage.Itself) {
			sensor.center = bounds.center;
			sensor.size = bounds.size;
		}
		if (sizeOffset != null) {
			sensor.size += sizeOffset.Value;
		}
		// The area starts one building height below the origin.
		var pos = Vector3.down * bounds.size.y; //underground
		controlFactory.transform.position = pos;
		controlFactory.transform.LinearSmoothMove(pos, Vector3.zero, .3f);
		sensor.isTrigger = true;

		Assign(entity, controlFactory);
		return controlFactory;
	}

	static void Assign(object key, RepulsionArea repulsionFactory) {
		// Any earlier area for the same key is disposed before the new one is stored.
		Remove(key);
		if (repulsionFactory == null) {
			return;
		}
		RepulsionArea value = repulsionFactory;
	    map[key] = value;
	}

	public static bool Remove(object key) {
		if (map == null) {
			return false;
		}
		map.TryGet(key).TryDispose();
		return map.Remove(key);
    }

	public static void RemoveAll() {
		if (map == null) {
			return;
		}
		foreach (var pair in map) {
			pair.Value.TryDispose();
		}
		map.Clear();
	}

	public Predicate<Collider> targetSelector = TargetNPC;
	protected List<GameObject> affectedObjects = new List<GameObject>();
	private HashSet<Collider> affectedColliders = new HashSet<Collider>();

	public static bool TargetNPC(Collider other) {
		var go = other.transform.root.gameObject;

		var targetNPC = go.GetComponent(typeof(IRepulsionAlphaClient)) as IRepulsionAlphaClient;
		// The root object must carry an IRepulsionAlphaClient that currently allows repulsion.
		return targetNPC != null && targetNPC.CanBeRepulsed;
	}

	public enum RepulsionAreaCoverage {
		Front,
		Itself
    }

	void Awake() {
		if (map == null) {
			map = new Dictionary<object, RepulsionArea>();
		}
		this.gameObject.layer = (int)GameLayers.PeopleSensor;
	}

	void OnTriggerEnter(Collider other) {
		// Add returns false for a collider that is already tracked, for example one taken from the
		// initial overlap pass that then raises a real trigger event, so it is not processed
		// twice.
		if (!targetSelector(other) || !affectedColliders.Add(other)) {
			return;
		}
		var key = other.transform.root.gameObject; //get the object!
		// Another collider of an object that is already hidden is tracked but fades nothing again.
		if (affectedObjects.Contains(key)) {
			return;
		}
		affectedObjects.Add(key);

		var targetNPC = key.GetComponent(typeof(IRepulsionAlphaClient)) as IRepulsionAlphaClient;

		if (targetNPC != null) {
			targetNPC.InRepulsion = true;
		} else {
			//going over this line is clipping it -> we hide it.
			AlphaComponent.Begin(key, 0f, .2f);
		}
	}

	void OnTriggerExit(Collider other) {
		var key = other.transform.root.gameObject; //get the object!
		if (!affectedColliders.Remove(other) || !affectedObjects.Contains(key)) {
			return;
		}
		// If another live collider of the same root is still inside, the object stays hidden;
		// destroyed colliders are skipped.
		foreach (var remaining in affectedColliders) {
			if (remaining && remaining.transform.root.gameObject == key) {
				return;
			}
		}
		affectedObjects.Remove(key);

		var targetNPC = key.GetComponent(typeof(IRepulsionAlphaClient)) as IRepulsionAlphaClient;

		if (targetNPC != null) {
			targetNPC.InRepulsion = false;
			//going over this line is clipping it -> we reveal it.
		} else {
			AlphaComponent.Begin(key, 1f, .2f);
		}
	}

	public void Dispose() {
		// A destroyed area compares as false in Unity, so repeated Dispose calls return early.
		if (!this) {
			return;
		}

		//recover all
		foreach (var npc in affectedObjects) {
			if (!npc) {
				continue;
			}
			var targetNPC = npc.GetComponent(typeof(IRepulsionAlphaClient)) as IRepulsionAlphaClient;
			if (targetNPC != null) {
				targetNPC.InRepulsion = false;
				//going over this line is clipping it -> we reveal it.
			} else {
				AlphaComponent.Begin(npc, 1f, .2f);
			}
		}

		Destroy(gameObject);
	}
}
