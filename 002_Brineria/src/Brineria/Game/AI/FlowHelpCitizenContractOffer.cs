/*
 * Plays a scripted exchange in which a visiting citizen NPC walks to a waypoint next to a building
 * and is handed an item by the professional assigned to that building. Initialization resolves the
 * professional's interaction waypoint, the item and the professional. It also stops both
 * characters from being pushed aside and switches their behavior controllers. ExecuteFlow then
 * marks the waypoint busy and, while visuals run, blocks the window queue and moves the camera
 * look-through target to the building. It moves and turns the characters, plays greet, work and
 * hand-over animations, gives the citizen a held item and a happy mood, then sends both back to
 * wandering and frees the waypoint. Focus changes add or remove the repulsion area, blocking UI
 * and clocks around the building.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Collections;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Components;
using Brineria.Game.Waypoints;
using Brineria.UI;
using Promises;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.AI
{
	public sealed class FlowHelpCitizenContractOffer : FlowFocusObject
	{
		private readonly RuntimeNpc runtimeNpc;
		private readonly Waypoint waypoint;
	    private GameQueueObject queueObject;


	    /// <summary>
	    /// The professional whose model is assigned to this building; it greets the citizen, works
	    /// and hands over the item.
	    /// </summary>
	    private RuntimeProfessional workingProfessional;
	    private ItemEntity producedItem;


		public FlowHelpCitizenContractOffer(PlayerBuilding playerBuilding, RuntimeNpc runtimeNpc, Waypoint waypoint)
			: base(playerBuilding)
		{
			this.runtimeNpc = runtimeNpc;
			this.waypoint = waypoint;
		}

		public override string GetName()
		{
			return nameof(FlowHelpCitizenContractOffer);
		}

		protected override Promises.IPromise DoInitialize()
		{
			return
			Promises.PromiseHelpers.AsPromise(TryInitialize())
			.Then(() => Promises.PromiseHelpers.StatementCheck(()=>!Failed, FailureReason));
		}

		protected IEnumerator TryInitialize()
		{
			// Waits for the interaction waypoint promise and stores its result in
			// professionalWaypoint, whose rotation is applied to the professional later.
			yield return
				AITools.ProfessionalInteractionWaypoint(playerBuilding)
				.Tap(x => professionalWaypoint = x).Yield();

			// Fixed item looked up by ID; it is the object passed from the professional to the
			// citizen.
			producedItem = GameData.Items.GetByID(383);

			workingProfessional =
				npcManager.GetProfessional(
					x => x.model.AssignedPlayerBuilding == playerBuilding);

			// Both characters must stay put during the scripted animations, so repulsion is
			// disabled for each before the flow starts.
			workingProfessional.peopleView.CanBeRepulsed = false;
			runtimeNpc.peopleView.CanBeRepulsed = false;

			NpcBehaviorController.SetController(runtimeNpc, "worker");
			NpcBehaviorController.SetController(workingProfessional, "outdoorworker");
		}

		protected override void DoStart()
		{
			FlowProcess = ExecuteFlow().AsCancelable();
		}

	    private IEnumerator ExecuteFlow()
		{
            FlowState = FlowState.Running;

            // Marks the waypoint occupied for the whole sequence; it is released only near the
            // end, after both characters return to their behaviors.
            waypoint.Busy = true;

			// The queue entry and the focus detach are skipped when visuals are stopped, so
			// queueObject can remain null; the completion at the end checks for that.
			if (!VisualsStopped)
			{
			    queueObject = new GameQueueObject
			    {
			        Context = this,
			        Priority = -1000,
			        Func = a => { }
			    };
			    WindowSystem.Mono.Queue.Enqueue(queueObject);
                runtimeNpc.Focuser.Detach();
			}

			runtimeNpc.outfitter.EmptyAllSlots();
			if (!VisualsStopped)
			{
				FocusBuildingWaypoints(playerBuilding).AsPromise();
				CameraLookThrough.Mono.RemoveTarget(runtimeNpc.peopleView.ObjectWithBounds);
				CameraLookThrough.Mono.AddTarget(placingWrapper.objectWithBounds);
			}

			// Slides the citizen from where it stands to the waypoint in 0.3 seconds. Only the
			// citizen's turn is awaited, so the professional's turn toward the citizen runs
			// alongside it.
			yield return runtimeNpc.GameObject.transform.LinearSmoothMove(runtimeNpc.GameObject.transform.position, waypoint.position, 0.3f);
			workingProfessional.humanoid.HorizontalLookAt(() => runtimeNpc.GameObject.transform.position, 0.3f);

			yield return runtimeNpc.humanoid.HorizontalLookAt(() => workingProfessional.GameObject.transform.position, 0.3f);
			runtimeNpc.humanoid.PlayAnimation("greet", "idle");
			workingProfessional.humanoid.PlayAnimation("greet", "idle");

			yield return new WaitForSeconds(1f);
			// After the greeting, the professional turns to the interaction waypoint's stored
			// rotation before starting to work.
			workingProfessional.humanoid.SetHorizontalEulerRot(professionalWaypoint.rotation.eulerAngles);
			// The predicate compares each clip's tag with the building ID as a string, so the
			// forced outdoorwork clip is the one tagged for this building.
			workingProfessional.animationPlayer.ForceNext("outdoorwork", x => x.tag == playerBuilding.BuildingID.ToString());
			workingProfessional.humanoid.PlayAnimation("outdoorwork", "idle");

			yield return new WaitForSeconds(3f);
			yield return workingProfessional.humanoid.PassItem(runtimeNpc.humanoid,producedItem);

			// After the hand-over, the citizen is dressed with the people item named hotdog_left,
			// placed in the LeftItem slot. The RightHand slot read next is a separate slot, and it
			// is faded only when its game object is ready.
			var peopleItem = GameData.PeopleItems.items.FirstOrDefault(x => x.name == "hotdog_left");
			peopleItem.slot = PeopleItemPosition.LeftItem;

			runtimeNpc.outfitter.ApplyItems(new List<PeopleItemEntity> { peopleItem });
			var atPosition = runtimeNpc.outfitter.GetItem(PeopleItemPosition.RightHand);
			if (atPosition.GameObjectReady())
			{
				AlphaComponent.Fade(atPosition.GameObject, 0f, 1f, 0.1f);
			}


			yield return runtimeNpc.humanoid.PlayAnimation("yeah", "idle");

			runtimeNpc.Mood = Mood.Happy;
			runtimeNpc.npcViewSettings.ApplyMood(Mood.Happy);

			// Both characters get default wandering back and then move on to their next behavior,
			// ending the scripted control set up in TryInitialize.
			runtimeNpc.SetDefaultWandering();
			runtimeNpc.BehaviorController.ApplyNextBehavior();


			workingProfessional.SetDefaultWandering();
			workingProfessional.BehaviorController.ApplyNextBehavior();


			waypoint.Busy = false;
            FlowState = FlowState.Finished;

            if (queueObject != null)
            {
                queueObject.Complete();
            }
			CameraLookThrough.Mono.RemoveTarget(placingWrapper.objectWithBounds);
		}

		protected override void DoGetFocus()
		{
			base.DoGetFocus();
			// Waypoint focusing is requested only when the building itself is focused, and the
			// repulsion area, blocking UI and clocks are created only after that promise resolves.
			if (placingBuilding != null && placingBuilding.Focuser().IsFocused)
			{
				FocusBuildingWaypoints(playerBuilding).AsPromise().Done(() =>
				{
					CreateRepulsionArea();
					CreateBlockUI();
					CreateBlockClocks();
				});
			}
			if (runtimeNpc != null)
			{
				runtimeNpc.peopleView.CanBeRepulsed = false;
			}
		}

		protected override void DoLoseFocus()
		{
			base.DoLoseFocus();
			// Reverses what DoGetFocus created and lets the citizen be repulsed again while the
			// flow is out of focus.
			RemoveRepulsionArea();
			RemoveBlockClocks();
			RemoveBlockUI();
			if (runtimeNpc != null)
			{
				runtimeNpc.peopleView.CanBeRepulsed = true;
			}
		}
	}
}
