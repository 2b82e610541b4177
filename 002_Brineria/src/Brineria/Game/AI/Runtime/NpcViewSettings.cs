/*
 * Holds the visual side of one NPC: the instantiated model, its outfit data, its mood and the icon
 * shown above it. ApplyOutfitBase has to run first, because it creates Model, and most other
 * methods read Model or one of its components. Outfit changes go through NpcOutfitter on the
 * model. One outfit parameter can be remembered here and reapplied later by RestoreDefaultOutfit.
 * Quest icons are kept in Icon and iconResource and are parented to a "bubbleAttachPoint" child.
 * Mood icons are attached to PeopleView's own attach point instead.
 */
using System;
using CompositeNPC;
using MonobehaviorExtensions;
using Brineria.Game.AI.Managers;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Serialization;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.AI.Runtime
{
    public class NpcViewSettings
    {
        public GameObject Model;
        public CreatureClassifier creatureClassifier = null;
        
        public OutfitParameter outfitParameter    = null;
        public CreatureEntity creatureEntity;

        public readonly Reference iconResource;

        public bool ModelLoaded;

        /// <summary>
        /// .ApplyOutfitBase
        /// </summary>
        public OutfitEntity outfitEntity;
        
        public GameObject Icon;

        [ViewField] public Mood Mood { get; protected set; }

        /// <summary>
        /// Cache for the "bubbleAttachPoint" lookup in IconAttachPoint.
        /// </summary>
        private Transform _emotionAttachPoint;
        public Transform IconAttachPoint {
            get {
                if (Model == null)
                    return null;
                // The lookup result is kept in _emotionAttachPoint and reused on later calls. A
                // null result is not stored, so the search is repeated next time.
                return _emotionAttachPoint ?? (_emotionAttachPoint = Model.transform.GetByName("bubbleAttachPoint", true));
            }
        }

        public NpcViewSettings()
        {
            iconResource = new GameObjectReference();
        }

        public void ApplyOutfitBase(OutfitEntity baseEntity)
        {
            // The entity is stored even when the method returns below without building a model.
            outfitEntity = baseEntity;
            
            var outfitPath = baseEntity.path;

            // With no path, the base ID picks a default model: 0 gives the female base and 1 the
            // male base. Any other ID returns without changing Model or ModelLoaded.
            if (TextUtils.IsNullOrEmpty(outfitPath))
            {
                if (baseEntity.outfitBaseEntityID == 0)
                    outfitPath = "BaseModels/human_female";
                else if (baseEntity.outfitBaseEntityID == 1)
                    outfitPath = "BaseModels/human_male";
                else
                {
                    return;
                }
            }

            var prefab = Resources.Load<GameObject>(outfitPath);
            if (prefab == null)
            {
                Debug.LogError("Unable to load resource " + outfitPath);
                return;
            }

            // The new instance replaces Model, and any previous Model is left untouched.
            // OverrideSpawnBehavior despawns the old view before it calls this method.
            var go = UnityEngine.Object.Instantiate(prefab);
            if (go != null)
            {
                // ModelLoaded is set only when instantiation returned an object.
                ModelLoaded = true;
                AlphaComponent.Require(go).shadowPolicy = AlphaComponent.ShadowPolicy.AtOne;
            }

            Model = go;
        }

        /// <summary>
        /// Does nothing until ApplyOutfitBase has produced a Model. Otherwise it applies the
        /// parameter through the model's NpcOutfitter and passes creatureClassifier along.
        /// </summary>
        public void ApplyOutfitterParameter(OutfitParameter parameter)
        {
            if (Model == null)
                return;
            
            var component = UnityTools.RequireComponent<NpcOutfitter>(Model);
            component.ApplyOutfit(parameter, creatureClassifier);
        }

        /// <summary>
        /// A null parameter is ignored, so the previously remembered default stays in place.
        /// </summary>
        public void RememberDefaultOutfitterParameter(OutfitParameter parameter)
        {
            if (parameter != null)
                outfitParameter = parameter;
        }

        /// <summary>
        /// Reapplies the remembered default. Nothing happens if no default was remembered or if
        /// there is no Model.
        /// </summary>
        public void RestoreDefaultOutfit()
        {
            if (outfitParameter != null)
                ApplyOutfitterParameter(outfitParameter);
        }

        /// <summary>
        /// Stores the mood and pushes the mapped emotion to both PeopleView and NpcOutfitter. For
        /// example, Mood.Panic sets both components to EmotionType.Sad.
        /// </summary>
        public void ApplyMood(Mood requestedMood)
        {
            Mood = requestedMood;
            var outfitter     = Model.GetComponent<NpcOutfitter>();
            var peopleView    = Model.GetComponent<PeopleView>();
            var emotionType   = GetFromMood(requestedMood);
            peopleView.Emotion = emotionType;
            outfitter.Emotion = emotionType;
        }

        /// <summary>
        /// The icon is chosen by the mapped emotion, so moods that map to the same emotion share an
        /// icon. For example, Curious and Smile both use the Smile icon.
        /// </summary>
        public void ShowMoodIcon(Mood requestedMood)
        {
            var emotionType = GetFromMood(requestedMood);
            var prefab      = GameData.PeopleIcons.GetEmotionIcon(emotionType);
            if (prefab == null)
                return;

            var go          = GameObject.Instantiate(prefab);
            var peopleView  = Model.GetComponent<PeopleView>();
            if (peopleView == null)
                return;

            if (peopleView.EmotionAttachPoint == null)
                return;
            
            // Clears the quest icon in Icon before the mood icon is attached.
            RemoveIcon();
            
            go.transform.ChildTo(peopleView.EmotionAttachPoint, Vector3.zero, Vector3.zero);
            go.transform.localRotation = Quaternion.identity;

            peopleView.emotionIcon = go;

            // The attach point is activated and the view marked dirty so that PeopleView refreshes
            // the new icon. The alpha component is then told that its children changed, because a
            // new child was added under the model.
            peopleView.EmotionAttachPoint.gameObject.SetActive(true);
            peopleView.SetIconDirty();

            var alphaComponent = AlphaComponent.Require(peopleView.gameObject);
            if (alphaComponent != null)
                alphaComponent.SetChidrenChanged();

            // Pointer traces on the icon are forwarded to the humanoid, with a minimum movement of
            // 20 before a trace is reported.
            var listener = uGUIEventListener.Get(go);
            listener.Trace += peopleView.humanoid.OnPointerTrace;
            listener.MinDeltaDistance = 20f;
        }

        /// <summary>
        /// Clears the quest icon state: the instance, its reference and the resource held by
        /// iconResource.
        /// </summary>
        public void RemoveIcon()
        {
            Icon.Destroy();
            Icon               = null;
            iconResource.Active = null;
        }

        /// <summary>
        /// Several moods share one emotion: None, Neutral and Tired give Neutral, Sad and Panic
        /// give Sad, and Curious and Smile give Smile. Any Mood value not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public EmotionType GetFromMood(Mood input)
        {
            switch (input)
            {
                case Mood.None:
                    return EmotionType.Neutral;
                case Mood.Neutral:
                    return EmotionType.Neutral;
                case Mood.Happy:
                    return EmotionType.Happy;
                case Mood.Tired:
                    return EmotionType.Neutral;
                case Mood.Sad:
                    return EmotionType.Sad;
                case Mood.Curious:
                    return EmotionType.Smile;
                case Mood.Angry:
                    return EmotionType.Angry;
                case Mood.Panic:
                    return EmotionType.Sad;
                case Mood.Smile:
                    return EmotionType.Smile;
                default:
                    throw new ArgumentOutOfRangeException("input");
            }
        }

        /// <summary>
        /// OLD uGUI for quest is gone.
        /// </summary>
        public void SetQuestIcon(IQuestEntity questEntity)
        {
            // The existing icon is always removed first, so a null quest leaves the NPC with no
            // icon.
            RemoveIcon();

            if (questEntity != null)
            {
                // The quest icon resource is held in iconResource.Active, and RemoveIcon clears it
                // again.
                iconResource.Active = GameResources.RequireByUri(new AssetUri("PeopleIcons/quest-icon", null, null));
                var prefab = iconResource.AsGameObject();
                if (prefab != null)
                {
                    Icon = GameObject.Instantiate(prefab);
                    AssignIcon(Icon);
                }
            }
        }

        /// <summary>
        /// Returns without parenting when there is no attach point, which includes the case of no
        /// Model. Otherwise it parents the icon with zero offset and zero rotation.
        /// </summary>
        protected void AssignIcon(GameObject gameObject)
        {
            if (IconAttachPoint == null)
                return;
            
            gameObject.transform.ChildTo(IconAttachPoint, Vector3.zero, Vector3.zero);
            gameObject.transform.localRotation = Quaternion.identity;

            // Pointer traces are forwarded only when the model has an NpcComponent.
            var npc = Model.GetComponent<NpcComponent>();
            if (npc != null)
            {
                var listener = uGUIEventListener.Get(gameObject);
                listener.Trace += npc.OnPointerTrace;
                listener.MinDeltaDistance = 20f;
            }
        }
    }
}
