/*
 * Runs a timed, coroutine-driven sequence that moves one or more pets onto interaction points,
 * plays an action animation on each, and then puts them back. Initialization checks the
 * interactions list. DoStart wraps ExecuteFlow into the cancelable FlowProcess, and ExecuteFlow
 * moves the private state field through fade-out, reassign-and-animate, fade-out, return and
 * fade-in phases. SmoothStop and ForceStop read that same state field to decide how much cleanup
 * to run after cancelling FlowProcess. Callers must fill interactions, param, type and optionally
 * overridenPlacing before the flow starts, since every phase reads them.
 */
using Brineria.Game.AI.Runtime;
using System.Collections;
using Promises;
using BRARIMEX;
using UnityEngine;
using Brineria.Game.UI;
using CityBuilder.Buildings.Data;

namespace Brineria.Game.AI
{
    public class FlowPetInteraction : FlowFocusObject
    {
        /// <summary>
        /// Pairs a pet with the point where it performs and, when returnPoint is set, the point it
        /// is moved to afterwards. A null returnPoint leaves the pet assigned to interactionPoint
        /// when the flow ends.
        /// </summary>
        public class PetInteraction
        {
            public RuntimePet runtimePet;
            public ISpawnPoint interactionPoint;
            public ISpawnPoint returnPoint;
        }
        /// <summary>
        /// Every entry needs a non-null runtimePet and interactionPoint, which TryInitialize checks
        /// before the flow runs. An empty array fails initialization with NO_PETS.
        /// </summary>
        public BRARIMEX.Collections.DynamicArray<PetInteraction> interactions = new BRARIMEX.Collections.DynamicArray<PetInteraction>();

        /// <summary>
        /// Phase marker that ExecuteFlow writes just before each step, so a stop request knows
        /// which step was interrupted. Wait is the field's default until ExecuteFlow first assigns
        /// it.
        /// </summary>
        private enum FlowPetOnDecorState
        {
            Wait,
            DespawnFromStartPoint,
            SpawnOnIteractPointAndAnim,
            DespawnFromInteractPoint,
            ReturnPet
        }

        FlowPetOnDecorState state;

        /// <summary>
        /// Both values are seconds: each fade lasts alphaTransition and each pause between steps
        /// lasts transitionDelay. When every pet must move and has a separate return point,
        /// ExecuteFlow spends 0.3 × 6 = 1.8 s in fades and pauses, on top of the animations.
        /// </summary>
        private float alphaTransition = 0.3f;
        private float transitionDelay = 0.3f;

        /// <summary>
        /// Animation request played on every pet. Its waitFor value decides whether the flow waits
        /// on the Play promise or on the transition into a forced next state.
        /// </summary>
        public MecanimPlaybackParams param;

        public FlowPetInteraction(PlayerBuilding playerBuilding) : base(playerBuilding) {
        }

        /// <summary>
        /// Optional. When set, its contract animation starts after the pets are placed and stops
        /// after their animations end or when the flow is stopped.
        /// </summary>
        public CityBuilder.Buildings.Data.IPlacingBuilding overridenPlacing;
        /// <summary>
        /// Feed makes the flow switch PlayFeedChild on the owning building: on while the pets
        /// animate, off again in ReturnPets.
        /// </summary>
        public PetInteractionType type;
        public override string GetName()
        {
            return Names.FlowPetInteraction;
        }

        /// <summary>
        /// Runs the checking coroutine as a promise, then rejects with FailureReason if
        /// TryInitialize marked the flow as failed.
        /// </summary>
        protected override IPromise DoInitialize()
        {
            return PromiseHelpers.AsPromise(TryInitialize()).Then(() =>
            {
                return PromiseHelpers.StatementCheck(() => !this.Failed, this.FailureReason);
            });
        }

        /// <summary>
        /// Stops at the first bad entry, so FailureReason names only the first problem found.
        /// </summary>
        protected IEnumerator TryInitialize()
        {
            if(interactions == null || interactions.size <= 0)
            {
                this.Fail("NO_PETS");
                yield break;
            }
			for(int i=0; i<interactions.Count; i++)
			{
				var interaction = interactions [i];
				if (interaction.runtimePet == null)
				{
					this.Fail("NO_PET");
					yield break;
				}
				if(interaction.interactionPoint == null)
				{
					this.Fail("NO_INTERACTION_POINT");
					yield break;
				}
			}
            yield break;
        }

        protected override void DoStart()
        {
            // Kept in FlowProcess so both stop paths can cancel the running sequence.
            FlowProcess = PromiseHelpers.AsCancelable(ExecuteFlow());
        }
            
        private IEnumerator ExecuteFlow()
        {
            this.FlowState = FlowState.Running;
            this.state = FlowPetOnDecorState.DespawnFromStartPoint;
            {
                // A pet that is not already the NPC on its interaction point is faded out before
                // being moved. The fade wait is skipped when every pet is already in place.
                bool waitHideDelay = false;
				for(int i=0; i<interactions.size; i++)
				{
					var interaction = interactions [i];
                    if(interaction.interactionPoint.RuntimeNpc != interaction.runtimePet)
                    {
                        AlphaComponent.Begin(interaction.runtimePet.GameObject, 0, alphaTransition);
                        waitHideDelay = true;
                    }
                }
                if(waitHideDelay)
                {
                    yield return new WaitForSeconds(alphaTransition);
                }
            }

            this.state = FlowPetOnDecorState.SpawnOnIteractPointAndAnim;
            {
				for(int i=0; i<interactions.size; i++)
				{
					var interaction = interactions [i];
                    var pet = interaction.runtimePet;
                    // Releases the pet from any other point before assigning it here, so it is not
                    // held by two points at once.
                    if(pet.AssignedPoint != null && pet.AssignedPoint != interaction.interactionPoint)
                    {
                        pet.AssignedPoint.UnAssignCreature(pet);
                    }
                    interaction.interactionPoint.AssignCreature(pet);
                }
            }
            yield return new WaitForSeconds(transitionDelay);
            
            if(overridenPlacing != null)
            {
                overridenPlacing.PlacingWrapper.PlayContractAnimation();
            }

            // The promise array is taken with Lazy.Get and handed back with Lazy.Return after
            // WhenAll, so anims must not be touched past that point.
            var anims = BRARIMEX.Collections.DynamicArray<IPromise>.Lazy.Get();

			for(int i=0; i<interactions.size; i++)
			{
				var interaction = interactions [i];
                AnimationPlaybackInfo next = null;
                // When the action waits for something other than idle, ForceNext queues a
                // follow-up state, and the flow waits for the transition into that state instead
                // of for the Play promise. ReturnPets later forces idle to end it.
                if(param.waitFor != "idle")
                {
                    next = interaction.runtimePet.animationPlayer.ForceNext(param.actionType, null);
                }
                var animation = interaction.runtimePet.animationPlayer.Play(param).AsPromise();
                anims.Add(next == null? animation : interaction.runtimePet.animationPlayer.tracker.WaitForTransitionEnd(next.stateName));
            }
            
            if(type == PetInteractionType.Feed)
            {
                placingBuilding.PlacingWrapper.PlayFeedChild(true);
            }
            
			for(int i=0; i<interactions.size; i++)
			{
				var interaction = interactions [i];
                // Fades every pet in, including pets that were never faded out, while their
                // animations play.
                AlphaComponent.Begin(interaction.runtimePet.GameObject, 1, alphaTransition);
            }
            
            yield return PromiseHelpers.WhenAll(anims);
            BRARIMEX.Collections.DynamicArray<IPromise>.Lazy.Return(ref anims);

            if(overridenPlacing != null)
            {
                overridenPlacing.PlacingWrapper.StopContractAnimation();
            }
            
            yield return new WaitForSeconds(transitionDelay);

            this.state = FlowPetOnDecorState.DespawnFromInteractPoint;

            {
                bool waitHideDelay = false;
				for(int i=0; i<interactions.size; i++)
				{
					var interaction = interactions [i];
                    // Only pets that will move to a different return point are hidden. Pets
                    // without a returnPoint, or returning to the same point, stay visible.
                    if(interaction.returnPoint != null && interaction.returnPoint != interaction.interactionPoint)
                    {
                        AlphaComponent.Begin(interaction.runtimePet.GameObject, 0, alphaTransition);
                        waitHideDelay = true;
                    }
                }
                if(waitHideDelay)
                {
                    yield return new WaitForSeconds(alphaTransition);
                }
            }
            
            ReturnPets();
            yield return new WaitForSeconds(transitionDelay);

            this.state = FlowPetOnDecorState.ReturnPet;
            
            {
                bool waitHideDelay = false;
				for(int i=0; i<interactions.size; i++)
				{
					var interaction = interactions [i];
                    // Fades back in only the pets that were hidden and moved in the previous
                    // phase.
                    if(interaction.returnPoint != null && interaction.returnPoint != interaction.interactionPoint)
                    {
                        AlphaComponent.Begin(interaction.runtimePet.GameObject, 1, alphaTransition);
                        waitHideDelay = true;
                    }
                }
                if(waitHideDelay)
                {
                    yield return new WaitForSeconds(alphaTransition);
                }
            }

            FlowState = FlowState.Finished;
        }

        /// <summary>
        /// Moves each pet that has a returnPoint from its interaction point onto that point. For
        /// non-idle actions it plays idle instantly as fire-and-forget to break out of the forced
        /// follow-up state. It acts on all pets whatever their phase and also switches the feed
        /// animation off.
        /// </summary>
        private void ReturnPets()
        {
			for(int i=0; i<interactions.size; i++)
			{
				var interaction = interactions [i];
                RuntimePet pet = interaction.runtimePet;
                if(interaction.returnPoint != null)
                {
                    interaction.interactionPoint.UnAssignCreature(pet);
                    interaction.returnPoint.AssignCreature(pet);
                }

                if(param.waitFor != "idle")
                {
                    var returnParams = new MecanimPlaybackParams()
                    {
                        actionType = "idle",
                        forceInstant = true,
                        fireAndForget = true
                    };

                    pet.animationPlayer.Play(returnParams).AsPromise();
                }
            }

            if(type == PetInteractionType.Feed)
            {
                placingBuilding.PlacingWrapper.PlayFeedChild(false);
            }
        }

        public override void Stop()
        {
            // Always takes the smooth path and discards the returned future.
            SmoothStop();
        }
        
        /// <summary>
        /// Calls base.Stop, then rejects if the flow already reached Finished, so a repeated stop,
        /// or a stop after the sequence completed, does no more. It marks Finished before the
        /// cleanup coroutine runs, so later stop calls are rejected too.
        /// </summary>
        public IFuture SmoothStop()
        {
            base.Stop();

            if (FlowState >= FlowState.Finished)
                return BRARIMEX.Promise.Reject();
            
            FlowState = FlowState.Finished;

            return SmoothStopFlow().AsPromise();
        }
        
        /// <summary>
        /// Cancels FlowProcess if it is still pending and undoes only what the interrupted phase
        /// left behind. During the first fade it fades pets back in. During the animate phase it
        /// hides moving pets, returns all pets and fades in the ones with a returnPoint. The last
        /// two phases only stop the contract animation.
        /// </summary>
        protected IEnumerator SmoothStopFlow()
        {
            if(overridenPlacing != null)
            {
                overridenPlacing.PlacingWrapper.StopContractAnimation();
            }
            switch(state)
            {
                case FlowPetOnDecorState.Wait:
                    if(BRARIMEX.Promise.IsPending(FlowProcess))
                    {
                        FlowProcess.Cancel();
                    }
                break;
                case FlowPetOnDecorState.DespawnFromStartPoint:
                    if(BRARIMEX.Promise.IsPending(FlowProcess))
                    {
                        FlowProcess.Cancel();
                    }
                    bool waitHideDelay = false;
					for(int i=0; i<interactions.size; i++)
					{
						var interaction = interactions [i];
                        if(interaction.interactionPoint.RuntimeNpc != interaction.runtimePet)
                        {
                            AlphaComponent.Begin(interaction.runtimePet.GameObject, 1, alphaTransition);
                            waitHideDelay = true;
                        }
                    }
                    if(waitHideDelay)
                    {
                        yield return new WaitForSeconds(alphaTransition);
                    }
                break;
                case FlowPetOnDecorState.SpawnOnIteractPointAndAnim:
                    if(BRARIMEX.Promise.IsPending(FlowProcess))
                    {
                        FlowProcess.Cancel();
                    }
                    waitHideDelay = false;
					for(int i=0; i<interactions.size; i++)
					{
						var interaction = interactions [i];
                        if(interaction.returnPoint != null && interaction.returnPoint != interaction.interactionPoint)
                        {
                            AlphaComponent.Begin(interaction.runtimePet.GameObject, 0, alphaTransition);
                            waitHideDelay = true;
                        }
                    }
                    if(waitHideDelay)
                    {
                        yield return new WaitForSeconds(alphaTransition);
                    }
                    ReturnPets();
                    waitHideDelay = false;
					for(int i=0; i<interactions.size; i++)
					{
						var interaction = interactions [i];
                        if(interaction.returnPoint != null)
                        {
                            AlphaComponent.Begin(interaction.runtimePet.GameObject, 1, alphaTransition);
                            waitHideDelay = true;
                        }
                    }
                    if(waitHideDelay)
                    {
                        yield return new WaitForSeconds(alphaTransition);
                    }
                break;
                case FlowPetOnDecorState.DespawnFromInteractPoint:
                break;
                case FlowPetOnDecorState.ReturnPet:
                break;
            }
        }

        public IFuture ForceStop()
        {
            base.Stop();

            if (FlowState >= FlowState.Finished)
                return BRARIMEX.Promise.Reject();
            
            FlowState = FlowState.Finished;

            return ForceStopFlow().AsPromise();
        }
        
        /// <summary>
        /// Like SmoothStopFlow, but without fading back in. An interrupted first fade leaves pets
        /// as they are, and the animate phase hides the pets that have a returnPoint and then
        /// returns all pets.
        /// </summary>
        protected IEnumerator ForceStopFlow()
        {
            if(overridenPlacing != null)
            {
                overridenPlacing.PlacingWrapper.StopContractAnimation();
            }
            switch(state)
            {
                case FlowPetOnDecorState.Wait:
                    if(BRARIMEX.Promise.IsPending(FlowProcess))
                    {
                        FlowProcess.Cancel();
                    }
                break;
                case FlowPetOnDecorState.DespawnFromStartPoint:
                    if(BRARIMEX.Promise.IsPending(FlowProcess))
                    {
                        FlowProcess.Cancel();
                    }
                break;
                case FlowPetOnDecorState.SpawnOnIteractPointAndAnim:
                    if(BRARIMEX.Promise.IsPending(FlowProcess))
                    {
                        FlowProcess.Cancel();
                    }
                    bool waitHideDelay = false;
					for(int i=0; i<interactions.size; i++)
					{
						var interaction = interactions [i];
                        if(interaction.returnPoint != null)
                        {
                            AlphaComponent.Begin(interaction.runtimePet.GameObject, 0, alphaTransition);
                            waitHideDelay = true;
                        }
                    }
                    if(waitHideDelay)
                    {
                        yield return new WaitForSeconds(alphaTransition);
                    }
                    ReturnPets();
                break;
                case FlowPetOnDecorState.DespawnFromInteractPoint:
                break;
                case FlowPetOnDecorState.ReturnPet:
                break;
            }
        }

        /// <summary>
        /// After the base click handling, refreshes the building's construction focus UI if one
        /// exists.
        /// </summary>
        public override void DoReceiveClick()
        {
            base.DoReceiveClick();
            UIConstructionFocus focuser = placingBuilding.Focuser();
            if(focuser != null)
            {
                focuser.UpdateUI(true);
            }
        }
    }
}
