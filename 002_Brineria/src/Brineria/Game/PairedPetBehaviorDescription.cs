/*
 * Autonomous-state description for a pet paired with another NPC. Initialize turns off the
 * NavMeshAgent and every child collider. After that the pet only reacts to the GROUP_ANIMATION
 * event, by playing a left or right pairing animation. LookAroundTimer, also defined here,
 * schedules periodic look-arounds for callers that poll it.
 */
using BRARIMEX;
using Promises;
using UnityEngine;

namespace Brineria.Game
{
    using AI.Runtime;

    public class PairedPetBehaviorDescription : BehaviorActionDescription
    {
        /// <summary>
        /// Null when the given NPC is not a RuntimePet.
        /// </summary>
        public RuntimePet runtimeNpc;

        LookAroundTimer lookAroundTimer;

        public PairedPetBehaviorDescription(RuntimeNpc runtimeNpc)
        {
            this.runtimeNpc = runtimeNpc as RuntimePet;
        }

        public override NpcBehaviorState State {
            get { return NpcBehaviorState.Autonomous; }
        }

        public override object ActionTarget {
            get { return null; }
        }

        public override void Initialize()
        {
            base.Initialize();
            runtimeNpc.navMeshAgent.enabled = false;
            var colliders = runtimeNpc.GameObject.GetComponentsInChildren<Collider>();
            for (int i = 0; i < colliders.Length; i++)
                colliders[i].enabled = false;
            lookAroundTimer = new LookAroundTimer();
        }

        public override void Tick()
        {
            base.Tick();
        }

        public override void ProcessEvent(string eventID, object setting)
        {
            base.ProcessEvent(eventID, setting);
            switch (eventID)
            {
                case "GROUP_ANIMATION":
                    // Settings of any other type are ignored; a true box plays pairing_right, and
                    // false plays pairing_left.
                    var p = setting as Box<bool>;
                    if (p != null)
                    {
                        string type = p ? "pairing_right" : "pairing_left";
                        runtimeNpc.animationPlayer.Play(new MecanimPlaybackParams()
                        {
                            actionType = type,
                        }).AsPromise();
                    }
                    break;
            }
        }
    }

    class LookAroundTimer
    {

        protected float timeSpanLookAround = 15;
        protected float timeSpanRandomPart = 5;
        /// <summary>
        /// Starts at -1, so the first CanLookAround call returns true, since Time.time is never
        /// negative.
        /// </summary>
        public float timeLookAround = -1;

        public LookAroundTimer()
        {

        }

        public bool CanLookAround()
        {

            // While the span is negative, the time is only rescheduled and false is returned.
            if (timeSpanLookAround < 0)
            {
                timeLookAround = Time.time + timeSpanLookAround + UnityEngine.Random.Range(-1, 1) * timeSpanRandomPart;
            }
            else if (Time.time > timeLookAround)
            {
                // The int overload of Random.Range(-1, 1) yields -1 or 0, so with the default
                // spans the next look-around is 10 or 15 seconds ahead.
                timeLookAround = Time.time + timeSpanLookAround + UnityEngine.Random.Range(-1, 1) * timeSpanRandomPart;
                return true;
            }
            return false;
        }
    }
}
