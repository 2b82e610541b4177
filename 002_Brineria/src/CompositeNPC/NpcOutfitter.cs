/*
 * Dresses a composite NPC by attaching pooled item objects to named bones and putting loaded
 * outfit textures on its head and body materials. ApplyOutfit stores its OutfitParameter as
 * defaultOutfit and equips the items at once. The textures are polled every Update and set on the
 * materials when each reports ready. Update also drives blinking on a timer, and together with
 * Emotion it picks the cell of the face texture atlas. Equipped items are kept in the items list
 * keyed by position string, and OnItemChanged is raised after item changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Runtime;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CompositeNPC
{
    public class NpcOutfitter : MonoBehaviour
    {

        
        #region ---------------------------------- EDITOR FIELDS ----------------------------------

        /// <summary>
        /// When true, Awake restores the outfit from savedOutfitEntityID and OnDestroy releases the
        /// outfit texture subscriptions. When false, neither happens.
        /// </summary>
        public bool saveSettingsToPrefab = true;

        [HideInInspector] public Color skinColor = Color.white;
        [HideInInspector] public Color hairColor = Color.white;
        [HideInInspector] public TextureColorMode hairColorMode;
        [HideInInspector] public Texture2D skinTexture, faceTexture, hairTexture, beardTexture, suitTexture;
        [HideInInspector] public float beardChance = 0.1f;

        #endregion // -------------------- EDITOR FIELDS --------------------



        #region ----------------------------- PUBLIC FIELDS ------------------------------

        /// <summary>
        /// Current eye state: true while the closed-eye rows of the face atlas are shown.
        /// </summary>
        public bool blinking;
        /// <summary>
        /// Time.time at which blinking next toggles.
        /// </summary>
        public float nextSwitchAt;
        /// <summary>
        /// Outfit entity restored on Awake. A value of 0 means none.
        /// </summary>
        public int savedOutfitEntityID;

        public OutfitParameter defaultOutfit;

        public Renderer head;
        public Renderer body;
        public NpcGender gender;

        /// <summary>
        /// Length of a blink in seconds. Open intervals are drawn between minOpenTime and
        /// maxOpenTime instead.
        /// </summary>
        private const float BlinkTime = 0.1f;

        protected const float ItemTransitionTime = 0.3f;

        /// <summary>
        /// Static, so changing these affects the next open interval of every outfitter.
        /// </summary>
        public static float minOpenTime = 1f;
        public static float maxOpenTime = 6f;

        protected EmotionType emotion;

        /// <summary>
        /// Cache of bone lookups by position name, filled by GetBoneByPosition. Positions whose
        /// search found nothing are kept too.
        /// </summary>
        protected Dictionary<string, Transform> attachPointTransforms = new Dictionary<string, Transform>();
        /// <summary>
        /// Items currently attached. EmptySlot, EmptyAllSlots and RemoveAllItems release and remove
        /// entries here.
        /// </summary>
        public List<Brineria.Game.AI.RuntimePeopleItem> items = new List<Brineria.Game.AI.RuntimePeopleItem>();

        public EventList<Action<Brineria.Game.AI.RuntimePeopleItem>> OnItemChanged;

        #endregion // ---------------------------- PUBLIC FIELDS ----------------------------


        /// <summary>
        /// The first toggle is set a random 1 to 6 seconds (by default) after start, so instances
        /// created together begin blinking at different times.
        /// </summary>
        private void Awake()
        {
            FindRenderers();

            if (saveSettingsToPrefab)
                ApplySavedOutfit();

            nextSwitchAt = Time.time + Random.Range(minOpenTime, maxOpenTime);
        }

        /// <summary>
        /// Resolves the stored outfit entity, turns it into an OutfitParameter through
        /// OutfitParameterGenerator, and applies it. Gender is passed to the generator, so it must
        /// already hold the intended value.
        /// </summary>
        public void ApplySavedOutfit()
        {
            if (!saveSettingsToPrefab)
                return;

            if (savedOutfitEntityID != 0)
            {
                var outfitEntity = Brineria.Game.GameData.OutfitEntities.GetByID(savedOutfitEntityID);
                var outfitParameter = Brineria.Game.AI.OutfitParameterGenerator.Mono.GenerateHumanOutfitterParameter(outfitEntity, gender);
                ApplyOutfit(outfitParameter);
            }
        }

        private void Update()
        {
            // Texture polling runs every frame before the blink check, so newly loaded textures
            // show up even between blinks.
            UpdateOutfitTextures();

            var time = Time.time;
            if (time < nextSwitchAt)
                return;

            // With the defaults, eyes open turns blinking true with the next toggle in 0.1 s. The
            // toggle after that turns it false, with the next one a random 1 to 6 s later.
            blinking = !blinking;
            nextSwitchAt = time + (blinking ? BlinkTime : Random.Range(minOpenTime, maxOpenTime));

            ApplyEmotion();
        }

        /// <summary>
        /// Unsubscribes each outfit texture from its resource so loaded textures stop notifying
        /// this object. defaultOutfit is cleared only if it had textures.
        /// </summary>
        private void OnDestroy()
        {
            if (saveSettingsToPrefab && defaultOutfit != null)
            {
                if (!defaultOutfit.outfitTextures.IsNullOrEmpty())
                {
                    foreach (var outfitTexture in defaultOutfit.outfitTextures)
                        outfitTexture.Release();

                    defaultOutfit = null;
                }
            }
        }

        /// <summary>
        /// Copies the classifier's gender into this outfitter, then applies the outfit as the
        /// single-argument overload does.
        /// </summary>
        public void ApplyOutfit(OutfitParameter parameter, CreatureClassifier creatureClassifier)
        {
            gender = creatureClassifier.gender;
            ApplyOutfit(parameter);
        }

        /// <summary>
        /// Stores the parameter so Update can apply its textures as they load, then equips its
        /// items. A null parameter leaves everything unchanged.
        /// </summary>
        public void ApplyOutfit(OutfitParameter parameter)
        {
            if (parameter == null)
                return;

            defaultOutfit = parameter;

            var items = parameter.items;

            ApplyItems(items);

            if (head == null || body == null)
                return;
        }

        /// <summary>
        /// Each texture is applied once. The applied flag is set here and cleared by
        /// OutfitTexture.Notify when a new texture arrives, which makes it eligible again. Skin,
        /// suit, beard and hair also set a tint color. Face only swaps the texture, and
        /// ApplyEmotion sets its offset.
        /// </summary>
        public void UpdateOutfitTextures()
        {
            if (defaultOutfit == null || defaultOutfit.outfitTextures.IsNullOrEmpty())
                return;

            foreach (var outfitTexture in defaultOutfit.outfitTextures)
            {
                if (outfitTexture.applied)
                    continue;
                if (!outfitTexture.isReady)
                    continue;

                outfitTexture.applied = true;

                // Renderer.material returns this renderer's own material instance, so these
                // changes affect only this NPC.
                var headMaterial = GetHeadMaterial();
                var bodyMaterial = GetBodyMaterial();

                if (headMaterial == null || bodyMaterial == null)
                    continue;

                switch (outfitTexture.textureType)
                {
                    case OutfitTextureType.None:
                        break;
                    case OutfitTextureType.Skin:
                        headMaterial.SetTexture("_MainTex", outfitTexture.Texture);
                        headMaterial.SetColor("_Color", outfitTexture.color);
                        break;
                    case OutfitTextureType.Face:
                        headMaterial.SetTexture("_FaceTex", outfitTexture.Texture);
                        break;
                    case OutfitTextureType.Suit:
                        bodyMaterial.SetTexture("_MainTex", outfitTexture.Texture);
                        bodyMaterial.SetColor("_Color", outfitTexture.color);
                        break;
                    case OutfitTextureType.Beard:
                        headMaterial.SetTexture("_BeardTex", outfitTexture.Texture);
                        headMaterial.SetColor("_BeardColor", outfitTexture.color);
                        break;
                    case OutfitTextureType.Hair:
                        headMaterial.SetTexture("_HairTex", outfitTexture.Texture);
                        headMaterial.SetColor("_HairColor", outfitTexture.color);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Each entity is equipped at its own slot. Null entries are skipped, and any item already
        /// in that slot is replaced through ApplyItem.
        /// </summary>
        public void ApplyItems(List<Brineria.Game.PeopleItemEntity> peopleItemEntities)
        {
            if (!peopleItemEntities.IsNullOrEmpty())
            {
                for (var index = 0; index < peopleItemEntities.Count; index++)
                {
                    var peopleItemEntity = peopleItemEntities[index];
                    if (peopleItemEntity != null)
                        ApplyItem(peopleItemEntity.slot, peopleItemEntity);
                }
            }
        }

        /// <summary>
        /// Calls Release on every item, then clears the list.
        /// </summary>
        public void EmptyAllSlots()
        {
            for (int i = 0; i < items.Count; i++)
            {
                var npcRuntimePeopleItem = items[i];
                npcRuntimePeopleItem.Release();
            }

            items.Clear();
        }


        /// <summary>
        /// Only renderers not assigned in the inspector are looked for, under the child names head
        /// and body.
        /// </summary>
        private void FindRenderers()
        {
            if (head == null)
            {
                var selfTransform = transform;
                Transform headTransform = selfTransform.GetByName("head");

                if (headTransform)
                    head = headTransform.GetComponent<Renderer>();
            }

            if (body == null)
            {
                var selfTransform = transform;
                Transform headTransform = selfTransform.GetByName("body");

                if (headTransform)
                    body = headTransform.GetComponent<Renderer>();
            }
        }

        public Material GetHeadMaterial()
        {
            if (!head)
                return null;

            return head.material;
        }

        protected Material GetBodyMaterial()
        {
            if (!body)
                return null;

            return body.material;
        }

        /// <summary>
        /// Removes all five textures from the head and body materials. Colors and the face offset
        /// are left as they are.
        /// </summary>
        public void ClearTextures()
        {
            Material faceMaterial = GetHeadMaterial();
            Material bodyMaterial = GetBodyMaterial();

            faceMaterial.SetTexture("_MainTex", null);
            faceMaterial.SetTexture("_FaceTex", null);
            bodyMaterial.SetTexture("_MainTex", null);
            faceMaterial.SetTexture("_BeardTex", null);
            faceMaterial.SetTexture("_HairTex", null);
        }

        public void ChangeEmotion(int type)
        {
        }

        /// <summary>
        /// Setting a different value reapplies the face offset at once. Setting the same value does
        /// nothing.
        /// </summary>
        public EmotionType Emotion
        {
            get
            {
                return emotion;
            }

            set
            {
                if (emotion == value)
                    return;

                emotion = value;

                ApplyEmotion();
            }
        }

        /// <summary>
        /// The face atlas is a 4x4 grid: the column is mood % 4, the row is mood / 4, and blinking
        /// moves down two rows. For example, mood 5 gives column 1 and row 1, or row 3 while
        /// blinking, so the offset is (0.25, -0.25) or (0.25, -0.75). Nothing changes until a face
        /// texture is set.
        /// </summary>
        protected virtual void ApplyEmotion()
        {
            Material faceMaterial = GetHeadMaterial();
            if (faceMaterial == null)
                return;

            if (faceMaterial.GetTexture("_FaceTex") == null)
                return;

            if (head == null)
                return;

            int mood = (int)emotion;
            int face = mood % 4;
            int assetrow = mood / 4 + (blinking ? 2 : 0);
            faceMaterial.SetTextureOffset("_FaceTex", new Vector2(0.25f * face, -0.25f * assetrow));
        }

        /// <summary>
        /// Returns null without touching anything once the outfitter is destroyed, via Unity's
        /// overloaded bool. Otherwise the slot is cleared first, so the previous item there is
        /// released even when the new one is null. A non-null item is attached and loaded. When its
        /// promise resolves, the NPC's alpha component is told its children changed and the item's
        /// own alpha is reset, and the Always callback then raises OnItemChanged.
        /// </summary>
        public Brineria.Game.AI.RuntimePeopleItem ApplyItem(string position, Brineria.Game.AI.RuntimePeopleItem runtimePeopleItem)
        {
            if (!this)
                return null;

            EmptySlot(position);

            if (runtimePeopleItem != null)
            {
                SetItem(position, runtimePeopleItem);

                runtimePeopleItem.Promise().Tap(x =>
                {
                    AlphaComponent alphaComponent = AlphaComponent.Require(gameObject);
                    if (alphaComponent != null)
                        alphaComponent.SetChidrenChanged();

                    if (x.GameObject != null)
                        AlphaComponent.Require(x.GameObject).Reset();

                }).Always(() =>
                {
                    if (OnItemChanged != null)
                        OnItemChanged.Execute(runtimePeopleItem);
                });

                return runtimePeopleItem;
            }

            // A null item only clears the slot and raises OnItemChanged with null.
            OnItemChanged.Execute(runtimePeopleItem);

            return null;
        }

        /// <summary>
        /// Takes an instance for the entity from RuntimePeopleItemPool and equips it, replacing any
        /// item at that position.
        /// </summary>
        public Brineria.Game.AI.RuntimePeopleItem ApplyItem(string position, Brineria.Game.PeopleItemEntity peopleItemEntity)
        {
            if (!this)
                return null;

            var runtimePeopleItem = RuntimePeopleItemPool.Mono.Get(peopleItemEntity);
            return ApplyItem(position, runtimePeopleItem);
        }

        /// <summary>
        /// Looks the entity up by name in GameData.PeopleItems, and logs and returns null when none
        /// matches. If the item at this position is already that same entity object, it is returned
        /// as is and not reloaded.
        /// </summary>
        public Brineria.Game.AI.RuntimePeopleItem ApplyItem(string position, string itemName = "")
        {
            Brineria.Game.PeopleItemEntity peopleItemEntity = GetPeopleItemEntity(itemName);

            if (peopleItemEntity == null)
            {
                Debug.Log("Unable to people item entity for name " + itemName);
                return null;
            }

            Brineria.Game.AI.RuntimePeopleItem sameItem = ItemAlreadyEquipped(position, peopleItemEntity);
            if (sameItem != null)
                return sameItem;

            return ApplyItem(position, peopleItemEntity);
        }

        /// <summary>
        /// Attaches only when a bone for the position is found, then adds the item to items and
        /// calls Load. With no bone the error is logged, and the item is neither tracked nor
        /// loaded.
        /// </summary>
        protected void SetItem(string position, Brineria.Game.AI.RuntimePeopleItem runtimePeopleItem)
        {
            Transform bone = GetBoneByPosition(position);

            if (bone != null)
            {
                runtimePeopleItem.Attach(position, bone);

                if (items == null)
                    items = new List<Brineria.Game.AI.RuntimePeopleItem>();

                items.Add(runtimePeopleItem);
                runtimePeopleItem.Load();
            }
            else
            {
                string errorMessage = string.Format("Unable to equipt item {0} because bone for position {1} cannot be found!",
                    runtimePeopleItem.PeopleItemEntity.prefab, position);

                Debug.LogError(errorMessage);
            }
        }

        public void SetItem(string position, Brineria.Game.PeopleItemEntity peopleItemEntity)
        {
            if (!this)
                return;

            var runtimePeopleItem = RuntimePeopleItemPool.Mono.Get(peopleItemEntity);
            SetItem(position, runtimePeopleItem);
        }

        /// <summary>
        /// Returns the first item whose Position equals position, or null.
        /// </summary>
        public Brineria.Game.AI.RuntimePeopleItem GetItem(string position)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (item.Position == position)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// The loop keeps the last match, so only one item is released and removed per call.
        /// Returns whether one was found.
        /// </summary>
        public bool EmptySlot(string position)
        {
            Brineria.Game.AI.RuntimePeopleItem equippedItem = null;

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (item.Position == position)
                    equippedItem = item;
            }

            if (equippedItem == null)
                return false;

            equippedItem.Release();
            items.Remove(equippedItem);

            return true;
        }

        /// <summary>
        /// With skipPool, each item is destroyed through its pool's DestroyObject instead of being
        /// released. Either way the list ends empty.
        /// </summary>
        public void RemoveAllItems(bool skipPool = false)
        {
            if (skipPool)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    item.Pool.DestroyObject(item);
                }

                items.Clear();
            }
            else
            {
                EmptyAllSlots();
            }
        }

        /// <summary>
        /// Results of transform.Search are cached by position, including null ones, so a missing
        /// bone is searched for only once per outfitter.
        /// </summary>
        public Transform GetBoneByPosition(string pos)
        {
            Transform matchingBone;
            if (attachPointTransforms.TryGetValue(pos, out matchingBone))
                return matchingBone;

            matchingBone = transform.Search(pos);
            attachPointTransforms.Add(pos, matchingBone);

            return matchingBone;
        }

        /// <summary>
        /// Returns the first people item whose name equals itemName exactly, or null.
        /// </summary>
        protected Brineria.Game.PeopleItemEntity GetPeopleItemEntity(string itemName)
        {
            var matchedItem = Brineria.Game.GameData.PeopleItems.items.FirstOrDefault(x => x.name == itemName);
            return matchedItem;
        }

        /// <summary>
        /// Matches on position and on the same entity object by reference, not on equal names.
        /// </summary>
        protected Brineria.Game.AI.RuntimePeopleItem ItemAlreadyEquipped(string position, Brineria.Game.PeopleItemEntity peopleItemEntity)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (position == item.Position && ReferenceEquals(peopleItemEntity, item.PeopleItemEntity))
                {
                    return item;
                }
            }

            return null;
        }

        protected Brineria.Game.AI.RuntimePeopleItem ItemAlreadyEquipped(string position, string prefabName)
        {
            var peopleItemEntity = GetPeopleItemEntity(prefabName);
            return ItemAlreadyEquipped(position, peopleItemEntity);
        }

    }
}
