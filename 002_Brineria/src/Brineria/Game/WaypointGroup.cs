/*
 * Groups waypoints under an owner waypoint and stages a scene around it. When an interaction
 * begins, an NPC view is spawned on each other free waypoint that has an interaction, faded in,
 * teleported there and set to play that interaction. When it finishes, every spawned NPC is faded
 * out and destroyed.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
    public class WaypointGroup
    {
        public WaypointGroup(Waypoint owner)
        {
            this.Owner = owner;
        }

        public Waypoint Owner { get; private set; }
        protected List<Waypoint> waypoints = new List<Waypoint>();
        protected List<GameObject> spawnedPeople = new List<GameObject>();


        public void AddWaypoint(Waypoint wp)
        {
            this.waypoints.Add(wp);
            // Sets the back-reference so the waypoint knows its group; adding the same waypoint
            // twice lists it twice.
            wp.Group = this;
        }

        public void InteractionBegan()
        {
            for (int i = 0; i < this.waypoints.Count; i++)
            {
                Waypoint curr = this.waypoints[i];
                // The owner and busy waypoints are skipped, so only the other free waypoints get
                // an NPC.
                if (curr == this.Owner || curr.Busy || !curr.HasInteraction) continue;

                NpcViewManager manager = Services.Get<NpcViewManager>();
                NpcViewSettings viewDescription = manager.SpawnRequiredView(curr.Interaction, true);
                if (viewDescription == null) continue;

                GameObject npc = viewDescription.Model;
                if (npc == null) continue;


                // Each model is recorded before its components are checked, so one lacking
                // NPCEngine or NPCWandererBehaviour is still cleaned up by InteractionFinished.
                this.spawnedPeople.Add(npc);

                AlphaComponent.Fade(npc, 0, 1, 0.2f);

                NPCEngine engine = npc.GetComponent<NPCEngine>();
                if (engine == null) continue;
                engine.TeleportNow(curr);
                engine.Stop();

                NPCWandererBehaviour behaviour = npc.GetComponent<NPCWandererBehaviour>();
                if (behaviour == null) continue;

                behaviour.IsBusy = true;
                Animator anim = behaviour.GetComponent<Animator>();
                anim.Play(curr.Interaction.animation);

                behaviour.ExecuteInteraction(curr.Interaction, viewDescription.creatureClassifier);
            }
        }

        public void InteractionFinished()
        {
            foreach (var npc in this.spawnedPeople)
            {
                AlphaComponent.Begin(npc, 0, 0.2f);
                // Destruction is delayed by 0.2 s to match the length of the fade-out.
                UnityEngine.Object.Destroy(npc, 0.2f);
            }
            this.spawnedPeople.Clear();
        }
    }
}
