/*
 * Holds a set of NPCs acting together under one action ID. ProcessEvent sends that ID, with
 * per-actor settings from GetSettings, to each actor's current behavior. Subclasses override Tick
 * and GetSettings; NPCBehaviorManager ticks the groups in its list every frame and drops a group
 * once it has no actors.
 */
using Brineria.Game.AI.Runtime;
using BRARIMEX;
using BRARIMEX.Collections;


namespace Brineria.Game
{
    public class GroupBehavior
    {
        public DynamicArray<RuntimeNpc> actors;
        public string actionID;
        public const string GROUP_ANIMATION = "GROUP_ANIMATION";

        public float timeLeft = 0;

        /// <summary>
        /// Only the actors passed here get their current behavior linked back to this group;
        /// AddActor just adds to the list.
        /// </summary>
        public GroupBehavior(DynamicArray<RuntimeNpc> actors, string actionID)
        {
            this.actors = actors;
            for (int i = 0; i < actors.size; ++i)
            {
                var actor = actors.array[i];
                actor.BehaviorController.CurrentBehavior.groupBehavior = this;
            }
            this.actionID = actionID;
        }

        public bool AddActor(RuntimeNpc runtimeNpc)
        {
            if (actors.Contains(runtimeNpc))
            {
                return false;
            }

            actors.Add(runtimeNpc);
            return true;
        }

        public bool RemoveActor(RuntimeNpc runtimeNpc)
        {
            return actors.Remove(runtimeNpc);
        }

        public void ProcessEvent()
        {
            for (int i = 0; i < actors.size; ++i)
            {
                var actor = actors.array[i];
                var settings = GetSettings(actor);
                actor.BehaviorController.CurrentBehavior.ProcessEvent(actionID, settings);
            }
        }

        public virtual void Tick(float deltaTime)
        {
        }

        protected virtual object GetSettings(RuntimeNpc runtimeNpc)
        {
            return null;
        }
    }
}
