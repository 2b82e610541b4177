/*
 * Builds and removes the visible model of runtime NPCs, and connects the model's components back
 * to the NPC. SpawnView picks a creature entity from the NPC's concrete type. CreateView turns
 * that entity into view settings with an outfit. InitializeRuntimeNpc then stores the components
 * on the NPC and adds the settings to a shared list, which DespawnView removes them from later.
 * SpawnRequiredView uses CreateView to build a standalone display NPC that does not move.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.AI.Outfit.Runtime;
using Brineria.Game.AI.Runtime;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using CompositeNPC;
using Brineria.UI.uGUI;
using Brineria.Game.Components;

// perform the role of binding outfit and npc view
// singleton, MonoController, Manager Type
//Each runtimeNpc should be registered in NPCManager, then NpcView manager manages their view life cycle
namespace Brineria.Game.AI.Managers
{
    public class NpcViewManager:MonoBehaviour
    {
        #region Monoton

        /// <summary>
        /// the singleton reference
        /// </summary>
        protected static NpcViewManager mono;
        /// <summary>
        /// Holds the view settings of NPCs initialized with a loaded model. DespawnView removes an
        /// entry only when the NPC's humanoid is set, and only that same initialization sets it.
        /// </summary>
        protected List<NpcViewSettings> humanoids = new List<NpcViewSettings>();

        /// <summary>
        /// Fetched from the service locator on first use and cached in the static field, so it
        /// returns the instance that Awake bound.
        /// </summary>
        public static NpcViewManager Mono { get { if (mono == null) { mono = Services.Get<NpcViewManager>(); } return mono; } }

        void Awake()
        {
            Services.Bind<NpcViewManager>().ToConstant(this);
        }

        #endregion

        /// <summary>
        /// Returns null when the NPC's type yields no creature entity. Otherwise the entity is
        /// stored on the NPC before the view is built. The settings come back even if
        /// InitializeRuntimeNpc skipped wiring because the model was not loaded.
        /// </summary>
        public NpcViewSettings SpawnView(RuntimeNpc runtimeNpc)
        {
            var creatureEntity = GetCreatureEntity(runtimeNpc);

            if (creatureEntity == null)
                return null;

            runtimeNpc.creatureEntity = creatureEntity;

            NpcViewSettings npcViewSettings = CreateView(creatureEntity);
            if (npcViewSettings == null)
                return null;

            InitializeRuntimeNpc(runtimeNpc, npcViewSettings);
            return npcViewSettings;
        }

        /// <summary>
        /// Does nothing unless the model is loaded. The wanderer and the NPC component come from
        /// the model, and the other components come from the NPC's own GameObject. Both back
        /// references, component to NPC and humanoid to NPC, are set here so scripts on the model
        /// can reach the runtime object.
        /// </summary>
        public void InitializeRuntimeNpc(RuntimeNpc runtimeNpc, NpcViewSettings npcViewSettings)
        {
            if (!npcViewSettings.ModelLoaded)
                return;

            runtimeNpc.npcViewSettings = npcViewSettings;

            runtimeNpc.humanoid = npcViewSettings.Model.RequireComponent<NPCWandererBehaviour>();
            runtimeNpc.npcComponent = npcViewSettings.Model.RequireComponent<NpcComponent>();

            runtimeNpc.npcComponent.runtimeNpc = runtimeNpc;

            runtimeNpc.outfitter = runtimeNpc.GameObject.RequireComponent<NpcOutfitter>();

            runtimeNpc.navMeshAgent = runtimeNpc.GameObject.RequireComponent<UnityEngine.NavMeshAgent>();
            // NavMesh.avoidancePredictionTime is a static Unity setting, so each initialization
            // sets it for every agent in the scene.
            UnityEngine.NavMesh.avoidancePredictionTime = 5;

            runtimeNpc.peopleView = runtimeNpc.GameObject.RequireComponent<PeopleView>();
            runtimeNpc.engine = runtimeNpc.GameObject.RequireComponent<NPCEngine>();

            runtimeNpc.animationPlayer = runtimeNpc.GameObject.RequireComponent<MecanimAnimationPlayer>();

            npcViewSettings.Model.name = runtimeNpc.ToString();

            humanoids.Add(runtimeNpc.npcViewSettings);

            runtimeNpc.humanoid.RuntimeNpc = runtimeNpc;

            // For professionals, each component of the item entity tagged as a click area gets a
            // uGUI event listener, and the NPC component listens to it.
            if (runtimeNpc is RuntimeProfessional)
            {
                ItemEntity itemEntity = ((RuntimeProfessional)runtimeNpc).model.Entity;
                GameEntityComponent.ForEach(itemEntity, x =>x.HasTag(GameTags.CLICKAREA), x=>runtimeNpc.npcComponent.ListenRemote(uGUIEventListener.Get(x)) );
            }
        }

        /// <summary>
        /// Maps each concrete NPC type to a creature entity. Citizens get a random citizen of their
        /// gender, so a respawned citizen can look different. Transports are looked up by creature
        /// ID in game data. Any other type yields null, which makes SpawnView stop.
        /// </summary>
        protected CreatureEntity GetCreatureEntity(RuntimeNpc runtimeNpc)
        {
            if (runtimeNpc is RuntimeProfessional)
            {
                return NpcEntityTools.Mono.Get(((RuntimeProfessional)runtimeNpc).model);
            }
            else if (runtimeNpc is RuntimeWorker)
            {
                return NpcEntityTools.Mono.Get(((RuntimeWorker)runtimeNpc).model);
            }
            else if (runtimeNpc is RuntimeCitizen)
            {
                return NpcEntityTools.Mono.GetRandomCitizen(runtimeNpc.Gender);
            }
            else if (runtimeNpc is RuntimeSpecialCitizen)
            {
                return NpcEntityTools.Mono.Get(((RuntimeSpecialCitizen)runtimeNpc).model);
            }
            else if (runtimeNpc is RuntimeTransport)
            {
                return GameData.CreatureEntities.GetByID(((RuntimeTransport)runtimeNpc).model.CreatureID);
            }
            else if (runtimeNpc is RuntimePet)
            {
                return NpcEntityTools.Mono.Get(((RuntimePet)runtimeNpc).model.PetEntity);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns silently for a null NPC or one with no GameObject. Unity's Destroy takes effect
        /// at the end of the frame, while the model reference is cleared at once.
        /// </summary>
        public void DespawnView(RuntimeNpc runtimeNpc)
        {
            if (runtimeNpc == null)
                return;

            if (runtimeNpc.GameObject == null)
                return;

            if (runtimeNpc.humanoid != null)
                humanoids.Remove(runtimeNpc.npcViewSettings);

            Destroy(runtimeNpc.GameObject);

            runtimeNpc.npcViewSettings.Model = null;
        }

        /// <summary>
        /// Returns null only for a null entity. With no outfit, only the classifier and the entity
        /// are set. With assignOutfit false, only the outfit base is applied. With it true, a
        /// generated parameter set is both applied and remembered as the default.
        /// </summary>
        public NpcViewSettings CreateView(CreatureEntity creatureEntity, bool assignOutfit = true)
        {
            if (creatureEntity == null)
                return null;

            var classifier = creatureEntity.creatureClassifier;

            //create the view settings entity
            var npcViewSettings = new NpcViewSettings();
            npcViewSettings.creatureClassifier = classifier;
            npcViewSettings.creatureEntity = creatureEntity;

            //get the outfit of the entity
            OutfitEntity outfitEntity = NpcOutfitTools.Mono.GetOutfit(creatureEntity);

            if (outfitEntity != null)
            {
                npcViewSettings.ApplyOutfitBase(outfitEntity);
                if (assignOutfit)
                {
                    OutfitParameterGenerator parameterGenerator = new OutfitParameterGenerator();
                    OutfitParameter outfitterParameter = parameterGenerator.GenerateHumanOutfitterParameter(outfitEntity, classifier);
                    npcViewSettings.ApplyOutfitterParameter(outfitterParameter);
                    npcViewSettings.RememberDefaultOutfitterParameter(outfitterParameter);
                }
            }

            return npcViewSettings;
        }

        /// <summary>
        /// Builds a display-only NPC for an interaction. With no required profession it uses a
        /// random male citizen; otherwise it uses the professional creature whose identifier
        /// matches the profession ID, and logs an error if none exists. loadTextures is passed to
        /// CreateView as assignOutfit. The result is not linked to any RuntimeNpc and is not added
        /// to the shared list. It is null when no entity was found.
        /// </summary>
        public NpcViewSettings SpawnRequiredView(InteractionEntity interaction, bool loadTextures = true)
        {
            var requiredProfEntity = interaction.Prof;

            NpcViewSettings npcViewSettings = null;

            if (requiredProfEntity == null)
            {
                var entity = NpcEntityTools.Mono.GetRandomCitizen(NpcGender.Male);

                if (entity != null)
                {
                    npcViewSettings = CreateView(entity, loadTextures);
                    npcViewSettings.Model.name = "fake_display_npc";

                    var animator = npcViewSettings.Model.GetComponent<Animator>();
                    var controller = NpcBehaviorController.GetRuntimeController("MaleController");
                    NpcBehaviorController.ChangeRuntimeController(animator, controller);
                }
            }
            else
            {
                var professorEntity = GameData.CreatureEntities.Find(x => x.creatureClassifier.creatureSubtype == CreatureSubtype.Professional && x.creatureClassifier.identifierID == requiredProfEntity.ID);

                if (professorEntity != null)
                {
                    npcViewSettings = CreateView(professorEntity, loadTextures);
                    npcViewSettings.Model.name = "fake_display_npc";

                    var animator = npcViewSettings.Model.GetComponent<Animator>();
                    var controller = NpcBehaviorController.GetRuntimeController("MaleController");
                    NpcBehaviorController.ChangeRuntimeController(animator, controller);
                }
                else
                {
                    Debug.LogErrorFormat("No creature {0} ({1}) in config", requiredProfEntity.Name, requiredProfEntity.ID);
                }
            }

            //only with props, no moving behavior
            if (npcViewSettings != null)
            {
                // Disabling both the wanderer and its engine keeps the display NPC in place.
                NPCWandererBehaviour npcWanderBehaviour = npcViewSettings.Model.GetComponent<NPCWandererBehaviour>();
                npcWanderBehaviour.enabled = false;
                npcWanderBehaviour.Engine.enabled = false;
            }

            return npcViewSettings;
        }
    }
}
