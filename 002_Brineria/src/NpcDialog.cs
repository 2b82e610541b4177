/*
 * Runs a single conversation with an NPC and reports the outcome through a promise. Talk or Start
 * creates the deferred and starts DialogRoutine as a coroutine. Preparing dims the HUD and takes
 * the NPC out of its behaviour and out of pushing, and FocusForDialog moves the camera onto it.
 * The NPC then turns to the camera, may play a first-meeting animation, and starts talking as the
 * PeopleTalkWindow opens. The window's confirm and reject actions call OnDialogExit, which runs
 * Reset to undo the setup and then resolves or rejects the promise; reject first restores the
 * camera. Start must run first, because it sets cameraControl, which the later steps use.
 */
using UnityEngine;
using System.Collections;
using System;
using Promises;
using BRARIMEX;
using BRARIMEX.Utility;
using Brineria;
using Brineria.UI;
using Brineria.LiveValues;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Components;
using CityBuilder.Buildings.Wrappers;

/// <summary>
/// Each instance serves one dialog; the protected fields carry state from Preparing and
/// FocusForDialog to Reset.
/// </summary>
public class NpcDialog
{
	public readonly RuntimeNpc runtimeNpc;

	public bool CorrectCameraXRotation;
	public bool playIntro;
	public bool unfocusNpc;

    /// <summary>
    /// What Start returns. It is settled by the routine's failure paths or by the window's actions.
    /// </summary>
    protected Promises.Deferred completePromise;

	protected Brineria.Tickets.Ticket.Lazy halfVisibleHUD;
	protected Brineria.Tickets.Ticket.Lazy blockConstructionHovers;
	protected Brineria.Tickets.Ticket activeFlow;

	protected IDisposable headTrackTarget;

    public float lookAtCameraTime = 0.3f;

	protected CameraPointViewByLiveBounds npcFollow;

	/// <summary>
	/// The CanBeRepulsed value from before Preparing turned it off; Reset puts it back.
	/// </summary>
	protected bool canBeRepulsedBefore;

	protected CameraControl cameraControl;

	internal class CameraState
	{
		public Vector3 eulerAngles;
		public float distance;
	};

	public NpcDialog(RuntimeNpc runtimeNpc)
	{
		this.runtimeNpc = runtimeNpc;
	}

	public static Promises.IPromise Talk(RuntimeNpc npc, string text)
	{
		var dialog = new NpcDialog(npc);
		return dialog.Start(text);
	}

	protected NPCHumanoid humanoid
	{
		get
		{
			return this.runtimeNpc.humanoid;
		}
	}

	public Promises.IPromise Start(string text)
	{
		cameraControl = CameraControl.Mono;

		completePromise = new Promises.Deferred();

		// The coroutine's own promise is discarded; callers only see completePromise.
		DialogRoutine(text).AsPromise();

		return completePromise;
	}

	private IEnumerator DialogRoutine(string text)
	{
		// Returning early here rejects completePromise, so callers still see it settle.
		if (humanoid == null || humanoid.Engine == null)
		{
			completePromise.TryReject();
			yield break;
		}

        var dialogWindow = WindowService.PeopleTalkWindow;
        if (dialogWindow == null)
        {
            completePromise.TryReject();
            yield break;
        }

		Preparing();

		var focusPromise = FocusForDialog();
		// If the camera move already failed, the camera restore settles, either way, before the state
		// is undone and wandering resumes. Only then is the dialog rejected.
		if (focusPromise.IsRejected())
		{
			RestoreCameraPosition().Always(() =>
			{
				Reset();
				runtimeNpc.SetDefaultWandering();
				runtimeNpc.BehaviorController.ApplyNextBehavior();
                completePromise.TryReject();
            });
			yield break;

		}
        Transform cameraTransform = CameraControl.Mono.xRotateTransform;
        // The heroine turns to a fixed yaw of 202 degrees over 0.3 s. Any other NPC turns toward
        // the camera, whose position is read through a function so the turn follows camera
        // movement during lookAtCameraTime.
        if (runtimeNpc.IsHeroine())
        {
            Vector3 newAngle = new Vector3(0, 202, 0);
            yield return runtimeNpc.GameObject.transform.SetHorizontalEuler(newAngle, 0.3f).AsPromise();
        }
        else
        {
            yield return runtimeNpc.GameObject.transform.HorizontalLookAt(() =>
            {
                return  cameraTransform.position;
            }, lookAtCameraTime);
        }

		// Kept so Reset can dispose it and stop head tracking.
		this.headTrackTarget = AITools.HeadTrackTarget(humanoid.gameObject, () => { return cameraTransform.position; });

		if (playIntro)
		{
			// Only special citizens and professionals met for the first time play the meet
			// animation. Head tracking is paused around it, and the meeting is recorded only after
			// the animation finishes.
			if ((runtimeNpc is RuntimeSpecialCitizen) || (runtimeNpc is RuntimeProfessional))
			{
				var intro = GameService.ActivePlayer.Intro;

				var uniqueString = runtimeNpc.creatureEntity.uniqueID.ToString();
				if (intro.HasMetNpc(uniqueString) == false)
				{
					if (humanoid.view.headTracker)
						humanoid.view.headTracker.trackEnabled = false;
					
					yield return humanoid.view.PlayMeetThe();
					intro.MeetNpc(uniqueString);

					if (humanoid.view.headTracker)
						humanoid.view.headTracker.trackEnabled = true;
				}
			}
		}

		runtimeNpc.outfitter.EmptyAllSlots();
		runtimeNpc.npcViewSettings.RestoreDefaultOutfit();

		var actionType = "talk";
		// If talk isn't already playing it is forced next. When no talk animation exists the NPC
		// plays idle instead, and in both cases it returns to idle afterwards.
		if (!runtimeNpc.animationPlayer.IsPlaying(actionType))
		{
			var interactAnim = runtimeNpc.animationPlayer.ForceNext(actionType);
			if (interactAnim == null)
				actionType = "idle";

            runtimeNpc.animationPlayer.Play(actionType, "idle", false, -1f).AsPromise();
		}
		dialogWindow.Follow.SetLiveTransform(runtimeNpc.peopleView.bubbleAttachPoint, TransformLiveValue.PropertyName.Position);

		FocusService.Mono.UI.Attach(FocusService.ContextWindowKey, dialogWindow);

		dialogWindow.Open(true);

        var data = dialogWindow.Data;
        data.DialogText = text;
        // Confirm leaves the camera where it is; only reject restores it before the exit steps
        // run.
        data.ConfirmAction = (window) =>
        {
            OnDialogExit();
            completePromise.TryResolve();
            
        };
        data.RejectAction = (window) =>
        {
            RestoreCameraPosition().Always(() =>
            {
                OnDialogExit();
                completePromise.TryReject();
            });
        };
    }

	/// <summary>
	/// Rejects at once when unfocusNpc is off, the NPC has no view or isn't focused, or there is no
	/// camera; callers use Always, so the exit steps still run. Otherwise it keeps the current
	/// camera rotation and moves to the NPC at the Level2 preset's cameraDistance, or 100 when no
	/// preset exists.
	/// </summary>
	Promises.IPromise RestoreCameraPosition()
	{
		if (unfocusNpc == false)
			return Defer.Reject();

		if (runtimeNpc.HasView == false || runtimeNpc.Focuser.IsFocused == false)
			return Defer.Reject();

		if (cameraControl == null || cameraControl.camera == null)
			return Defer.Reject();
		var zoomPreset = CameraService.GetZoomPresetLyLevel(CameraControl.ZoomLevel.Level2);
		if (zoomPreset == null)
            zoomPreset = new CameraControl.ZoomPreset { rotationX = 45, cameraDistance = 100 };

		Vector3 angle = cameraControl.xRotateTransform.eulerAngles;
		cameraControl.ViewToPoint(this.humanoid.transform.position, Quaternion.Euler(angle) * Vector3.forward, zoomPreset.cameraDistance);

		return cameraControl.WaitForMotionComplete();
	}

	/// <summary>
	/// Switches the world into dialog mode. Reset reverses the HUD tickets, building highlight,
	/// tutorial rotation, look-through target, repulsion and icon changes made here.
	/// </summary>
	private void Preparing()
	{
		halfVisibleHUD = GameTickets.HalfVisibleHUD.GetLazy();
		blockConstructionHovers = GameTickets.BlockConstructionHoverHighlight.GetLazy();
		halfVisibleHUD.IsActive = blockConstructionHovers.IsActive = true;

		UIBuildingControl.DisableHighlight();
		HighlightService.ColorCylinderOffAll();

		if(HUDWindow.Mono.IsTutorial)
			cameraControl.Touch.ActivateRedefine(RotateByLeftMouse.Default, true);

		// The NPC is snapped to the end of any teleport before the camera is aimed at its bounds.
		humanoid.Engine.FinishTeleportNow();

		CameraLookThrough.Mono.AddTarget(runtimeNpc.peopleView.ObjectWithBounds);

		canBeRepulsedBefore = runtimeNpc.peopleView.CanBeRepulsed;
		runtimeNpc.peopleView.CanBeRepulsed = false;

		runtimeNpc.peopleView.SetCurrentContainer(null);
		runtimeNpc.peopleView.SetIconVisible(false);

		// Applied at once, replacing the NPC's current behaviour until OnDialogExit or the failure
		// path sets wandering again.
		runtimeNpc.BehaviorController.SetNextBehavior(new FakeFlowBehaviorDescription());
		runtimeNpc.BehaviorController.ApplyNextBehavior();
	}

	/// <summary>
	/// Runs on every exit that got past Preparing. npcFollow is unfollowed only when FocusForDialog
	/// has created it.
	/// </summary>
	private void Reset()
	{
		halfVisibleHUD.Dispose();
		blockConstructionHovers.Dispose();

		activeFlow.TryDispose();

		UIBuildingControl.EnableHighlight();
		cameraControl.Touch.RemoveRedefine(RotateByLeftMouse.Default);

		if (runtimeNpc != null && runtimeNpc.peopleView != null)
		{
			CameraLookThrough.Mono.RemoveTarget(runtimeNpc.peopleView.ObjectWithBounds);
		}

		runtimeNpc.peopleView.CanBeRepulsed = canBeRepulsedBefore;
		runtimeNpc.peopleView.SetIconVisible(true);

		headTrackTarget.TryDispose();

		if (npcFollow != null)
		{
			cameraControl.Unfollow(npcFollow);
		}
	}

	/// <summary>
	/// A dragged NPC keeps its dragging behaviour. Otherwise wandering is set and applied after
	/// PromiseHelpers.Delay(2), but only if the object still exists and the next behaviour is still
	/// autonomous.
	/// </summary>
	private void OnDialogExit()
	{
		Reset();

        if (this.runtimeNpc.BehaviorController.CurrentBehavior is DraggingBehaviorDescription)
            return;

		this.runtimeNpc.SetDefaultWandering();

        Promises.PromiseHelpers.Delay(2)
            .Always(() => 
            {
                if (this.runtimeNpc.GameObject != null)
                {
                    if (this.runtimeNpc.BehaviorController.NextBehavior is AutonomousBehaviorDescription)
                    {
                        this.runtimeNpc.BehaviorController.ApplyNextBehavior();
                    }
                }
            });
	}

	/// <summary>
	/// The camera first moves to a fixed snapshot of the bounds. Once that motion completes, the
	/// bounds switch to the live function and the camera follows the NPC, with vertical movement
	/// unlocked and yaw changes capped at 45. The returned promise is the first camera motion.
	/// </summary>
	protected Promises.IPromise FocusForDialog()
	{
		Func<Bounds> calcBounds = () =>
		{
			// Once the humanoid's view is gone, the follow target collapses to empty bounds at the
			// origin.
			if (this.humanoid.view == null)
				return new Bounds();

			Bounds bounds = this.runtimeNpc.peopleView.ObjectWithBounds.Value;
			Vector3 top = bounds.TopCenter();
			top += Vector3.up * 4; // +4 for PeopleView bounds.
			bounds.Encapsulate(top);
			return bounds;
		};

		npcFollow = new CameraPointViewByLiveBounds();
		npcFollow.SetMinMaxSize(0.3f, 0.6f).UseZoneUI = true;
		npcFollow.SetMaxTime(0.2f);
		npcFollow.bounds.UseConstant(calcBounds(), false);


		CorrectCameraXRotation = false;
		if (CorrectCameraXRotation)
		{
			Vector3 angle = cameraControl.xRotateTransform.eulerAngles;
			if (angle.x > 50 || angle.x < 10)
			{
				angle.x = 20;
				npcFollow.Direction = (Quaternion.Euler(angle) * Vector3.forward);
			}
		}

		cameraControl.ViewTo(npcFollow);
		var motionPromise = cameraControl.WaitForMotionComplete();
		motionPromise.Done(() =>
		{
			npcFollow.bounds.UseFunction(calcBounds, false);
			cameraControl.Follow(npcFollow);
			cameraControl.followLimits.unlockVertical = true;
			cameraControl.followLimits.maxDeltaEulerY = 45;
		});
		return motionPromise;
	}
}
