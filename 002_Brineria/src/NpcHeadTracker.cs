/*
 * Makes an NPC turn its head, and its chest when it is not driving, toward nearby people, and
 * sometimes wave at them. While the NPC has no target, Update scans every half second with a
 * physics sphere. It picks a random head that lies within the distance band and the view cone.
 * LateUpdate runs after animation. There it turns the target into a rotation relative to the body,
 * drops the target once it leaves the cone or range, and blends the bones by an eased lookWeight.
 * Saved rotations let a switch between targets blend smoothly. Waving runs as one coroutine at a
 * time and can ask the other NPC's tracker to wave back.
 */
using Brineria.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using Brineria.Game.AI;
using BRARIMEX;
using BRARIMEX.Extensions;
using UnityEngine;

public class NpcHeadTracker : MonoBehaviour
{
	public bool trackEnabled = true;
	public bool waveEnabled = true;
	/// <summary>
	/// This is the chance that a newly picked target triggers a wave.
	/// </summary>
	public float waveChance = 1f;

	public float transitionSpeed = 3f;
	public float lookSpeed = 5f;

	private const float TrackInterval = 0.5f;
	private const float TrackCooldown = 5f;

	private const float MinWaveInterval = 0.5f;
	private const float MaxWaveInterval = 2f;

	private const float MinWaveTime = 0.5f;
	private const float MaxWaveTime = 3f;

	private const float TrackConeAngle = 120f;
	private const float LookAngle = 60f;
	private const float TrackDistance = 12f;
	private const float MinAllowedDistance = 1.5f;
	/// <summary>
	/// A view at or beyond this camera distance does not scan for targets.
	/// </summary>
	private const float MinDistanceToCamera = 200f;

	public bool instantRecognize = false;

	/// <summary>
	/// The physics query sees only colliders on the People layer.
	/// </summary>
	protected static LayerMask trackingMask = (LayerMask) (1 << (int) GameLayers.People);

	/// <summary>
	/// Holds the current look target as a live position. HasValue tells whether the NPC is
	/// tracking.
	/// </summary>
	protected readonly LiveValueProxy<Vector3> target = new LiveValueProxy<Vector3>();

	/// <summary>
	/// When set, tracking ignores the distance band but still needs the target inside the view
	/// cone.
	/// </summary>
	private bool trackForced = false;
	
	/// <summary>
	/// This rotation is the blend start used after a target switch or loss. Its influence is
	/// lastRotationWeight, which decays to 0.
	/// </summary>
	private Quaternion lastRelativeRotation = Quaternion.identity;
	private Quaternion targetRelativeRotation = Quaternion.identity;
	private Quaternion currentRelativeRotation = Quaternion.identity;

	private float canLookTime;

	private bool targetVisible;

	private float lastRotationWeight;
	private float lookWeight;

	private bool canWave;

	private IEnumerator waveEnumerator;

	/// <summary>
	/// Reused on each scan. As a set, it counts a person with several colliders only once.
	/// </summary>
	private HashSet<Transform> tmpHeads = new HashSet<Transform>();

	/// <summary>
	/// Scanning needs a visible view closer than 200 to the camera. The NPC must also be driving,
	/// or have a humanoid that is neither busy nor waving.
	/// </summary>
	private bool CanLookForTarget {
		get {
			return view
			       && view.Visible
			       && view.DistanceToCamera < MinDistanceToCamera
			       && (
				       view.isDriving
				       ||
				       (humanoid
				        && !humanoid.IsBusy
				        && !view.isWaving
				       )
			       );
		}
	}

	protected void Awake()
	{
		// A random start within the first second staggers the first scans across NPCs.
		canLookTime = UnityEngine.Random.value;
		_transform = GetComponent<Transform>();
		TrackNone();
	}

	private void Start()
	{
		humanoid = GetComponent<NPCHumanoid>();
		view = GetComponent<PeopleView>();

		if (view)
		{
			headBone = view.HeadBone;
			chestBone = view.ChestBone;
		}

		// With either bone missing, the component disables itself, so the update methods never
		// touch a null bone.
		if (headBone == null || chestBone == null)
		{
			enabled = false;
		} 
	}

	protected PeopleView view;
	protected NPCHumanoid humanoid;

	public Transform headBone;
	public Transform chestBone;

	private Transform _transform;

	private void Update()
	{
		if (!CanLookForTarget)
		{
			return;
		}

		// Scans happen only while there is no target. CalculateRotationToTarget is what clears
		// one.
		if (target.HasValue)
		{
			return;
		}

		var t = Time.time;
		if (t < canLookTime)
		{
			return;
		}

		canLookTime = t + TrackInterval;
		LookForTarget();
	}

	/// <summary>
	/// This runs after animation, so the bone rotations set here override the animated pose for the
	/// frame.
	/// </summary>
	protected void LateUpdate()
	{
		var original = false;
		if (trackEnabled)
		{
			var hasTarget = target.HasValue;

			if (hasTarget)
			{
				CalculateRotationToTarget();

				// StartWave calls StopWave, which clears canWave, so each picked target starts at
				// most one wave.
				if (waveEnabled && canWave)
				{
					StartWave();
				}
			}

			original = hasTarget && targetVisible;
		}

		// Eases toward 1 while a visible target exists, and toward 0 otherwise. For example, at 60
		// fps with transitionSpeed 3 each frame closes 5% of the gap, so weight goes 0 → 0.05 →
		// 0.0975.
		lookWeight = Mathf.Lerp(lookWeight, original ? 1f : 0f, Time.deltaTime * transitionSpeed);
		if (lookWeight > 0f)
		{
			RotateHeadAndBody();
		}
	}


	private void LookForTarget()
	{
		Vector3 pos = headBone.position;
		Vector3 forward = transform.forward;

		// The sphere is centred on the head. Candidates need the Pedestrian tag and a PeopleView
		// with a head bone.
		var cols = Physics.OverlapSphere(pos, TrackDistance, trackingMask);
		tmpHeads.Clear();

		for (int i = 0, cnt = cols.Length; i < cnt; ++i)
		{
			var col = cols[i];
			if (!col.CompareTag("Pedestrian"))
			{
				continue;
			}

			var peoples = PeopleView.FromTransform(col.transform);
			if (peoples == null)
			{
				continue;
			}

			var head = peoples.HeadBone;
			if (head == null)
			{
				continue;
			}

			var targetPos = head.position;
			
			float distance = Vector3.Distance(targetPos, pos);
			// Skips heads nearer than 1.5, which includes this NPC's own head at distance 0, and
			// heads beyond 12.
			if (distance > TrackDistance || distance < MinAllowedDistance)
			{
				continue;
			}

			var dir = (targetPos - pos);
			
			// This is a full 3D angle from the body's forward, while CalculateRotationToTarget
			// measures it flattened.
			if (Vector3.Angle(forward, dir) > LookAngle)
			{
				continue;
			}

			tmpHeads.Add(peoples.HeadBone);
		}

		if (tmpHeads.Count > 0)
		{
			Track(new List<Transform>(tmpHeads).GetRandom());
			canWave = waveEnabled && UnityEngine.Random.value < waveChance;
		}
	}

	/// <summary>
	/// Snapshots the current relative rotation with full weight, so the next target blends in from
	/// where the head was looking.
	/// </summary>
	private void SaveCurrentRotation()
	{
		if (target.HasValue && targetVisible)
		{
			lastRelativeRotation = targetRelativeRotation;
			lastRotationWeight = 1f;
		}
	}

	private void CalculateRotationToTarget()
	{
		var myForward = _transform.forward;
		var targetPos = target.Value;
		var myPos = headBone.position;

		var fromMeToTarget = targetPos - myPos;

		var myForwardFlat = new Vector3(myForward.x, 0f, myForward.z);
		var fromMeToTargetFlat = new Vector3(fromMeToTarget.x, 0f, fromMeToTarget.z);

		// Height is ignored here, so a target above or below still counts as inside the 60 degree
		// cone.
		var targetAngle = Vector3.Angle(myForwardFlat, fromMeToTargetFlat);
		var isCurrentTargetValid = targetAngle <= LookAngle;

		var distance = Vector3.Distance(myPos, targetPos);
		var outOfRange = distance < MinAllowedDistance || distance > TrackDistance;

		targetVisible = isCurrentTargetValid && (trackForced || !outOfRange);
		if (targetVisible)
		{
			var targetRotation = Quaternion.LookRotation(fromMeToTarget);

			// Stored in the body's local space, so turning the body does not throw off the saved
			// rotation. RotateHeadAndBody converts it back.
			var targetAbsoluteRotation = Quaternion.Inverse(_transform.rotation) * targetRotation;

			// The saved rotation's share fades each frame, moving the look from the old direction
			// to the new target.
			lastRotationWeight = Mathf.Lerp(lastRotationWeight, 0f, Time.deltaTime * transitionSpeed);
			targetRelativeRotation = lastRotationWeight > 0f
				? Quaternion.Lerp(targetAbsoluteRotation, lastRelativeRotation, lastRotationWeight)
				: targetAbsoluteRotation;
		}
		else
		{
			// The rotation is saved once on losing sight, so later frames do not overwrite it.
			if (lastRotationWeight < 1f)
			{
				lastRotationWeight = 1f;
				lastRelativeRotation = targetRelativeRotation;
			}

			if (!trackForced)
			{
				StopTrack();
			}
		}
	}

	public void StopTrack()
	{
		target.UseNone();

		// The next scan waits a random 0.5 to 5 seconds.
		canLookTime = Time.time + UnityEngine.Random.Range(MinWaveInterval, TrackCooldown);

		StopWave();
	}

	private void RotateHeadAndBody()
	{
		// Turns at most lookSpeed degrees per call, so the limit depends on frame rate.
		currentRelativeRotation = Quaternion.RotateTowards(currentRelativeRotation, targetRelativeRotation, lookSpeed);
		var absoluteRotation = _transform.rotation * currentRelativeRotation;

		if (!view || !view.isDriving) {
			// The chest follows at half the head's weight, and stays still while driving.
			chestBone.rotation = Quaternion.Lerp(chestBone.rotation, absoluteRotation, lookWeight * 0.5f);
		}

		headBone.rotation = Quaternion.Lerp(headBone.rotation, absoluteRotation, lookWeight);
	}

	private void StartWave()
	{
		StopWave();

		// The enumerator is kept so StopWave can stop this exact routine.
		StartCoroutine(waveEnumerator = WaveRoutine());
	}

	private void StopWave()
	{
		canWave = false;

		if (view)
		{
			view.SetWaving(false);
		}

		if (waveEnumerator != null)
		{
			StopCoroutine(waveEnumerator);
		}
	}

	private IEnumerator WaveRoutine() {
		// Unless instantRecognize is set, the NPC waits 0.5 to 2 seconds before reacting.
		if (!instantRecognize) {
			yield return new WaitForSeconds(UnityEngine.Random.Range(MinWaveInterval, MaxWaveInterval));
		}

		// Only targets made from a Transform can be waved at. Function targets, and sources that
		// are gone, end the routine.
		var t = this.target.Live as TransformTarget;
		Transform target = null;
		if (t != null) {
			if ((target = t.Source) == null) {
				yield break;
			}
		} else {
			yield break;
		}


		// The object may have been destroyed during the wait above.
		if (!gameObject) {
			yield break;
		}

		var dirNow = target.forward;
		var dirToMe = headBone.position - target.position;
		var angle = Vector3.Angle(dirNow, dirToMe);

		// The NPC waves only when the target faces it, within 60 degrees of the direction from the
		// target toward this head.
		if (angle > LookAngle) {
			yield break;
		}

		view.SetWaving(true);

		var waveTime = UnityEngine.Random.Range(MinWaveTime, MaxWaveTime);
		var npc = target.root.GetComponent<NPCHumanoid>();

		if (npc != null && !npc.IsBusy) {
			var tracker = npc.GetComponent<NpcHeadTracker>();
			// The other NPC waves back only when it has no target. Its own routine then finds this
			// tracker holding a target, so the exchange does not bounce back again.
			if (tracker != null && tracker.trackEnabled && !tracker.target.HasValue) {
				tracker.WaveTo(headBone);
			}
		}

		yield return new WaitForSeconds(waveTime);
		view.SetWaving(false);
	}

	private void WaveTo(Transform value)
	{
		Track(value);
		StartWave();
	}

	/// <summary>
	/// Each Track overload saves the current rotation first, and a null argument clears the target.
	/// </summary>
	public void Track(Func<Vector3> value, bool forced = false)
	{
		SaveCurrentRotation();

		if (value == null)
		{
			TrackNone();
		}
		else
		{
			target.UseFunction(value);
			trackForced = forced;
		}
	}

	public void Track(Transform value, bool forced = false)
	{
		SaveCurrentRotation();

		if (value == null)
		{
			TrackNone();
		}
		else
		{
			target.UseLive(TargetFromTransform(value));
			trackForced = forced;
		}
	}

	public void Track(PeopleView value, bool forced = false)
	{
		// A PeopleView is tracked by its head bone, and an NPCHumanoid by its PeopleView.
		Track(value ? value.HeadBone : null, forced);
	}

	public void Track(NPCHumanoid value, bool forced = false)
	{
		Track(value ? value.GetComponent<PeopleView>() : null, forced);
	}

	/// <summary>
	/// Resetting lastRotationWeight to 0 drops any blend from the old rotation.
	/// </summary>
	public void TrackNone()
	{
		target.UseNone();
		trackForced = false;
		lastRotationWeight = 0f;
	}

	private void TrackingOn()
	{
		trackEnabled = true;
	}

	private void TrackingOff()
	{
		// With tracking off, LateUpdate only fades lookWeight down, so the head eases back to its
		// animated pose.
		trackEnabled = false;
	}

	/// <summary>
	/// Adapts a Transform to a live position. HasValue turns false once the source is null or
	/// destroyed, and Value then gives Vector3.zero.
	/// </summary>
	public class TransformTarget : ILiveValue<Vector3>
	{
		private Transform source;

		public TransformTarget(Transform source)
		{
			IsDynamic = true;
			this.source = source;
		}

		public bool IsDynamic { get; protected set; }

		public Transform Source {
			get {
				return source;
			}
		}

		object ILiveValue.Value
		{
			get { return Value; }
		}

		public bool HasValue
		{
			get { return source != null; }
		}

		public Vector3 Value
		{
			get { return source == null ? Vector3.zero : source.position; }
		}
	}

	public static ILiveValue<Vector3> TargetFromTransform(Transform value)
	{
		return new TransformTarget(value);
	}
}
