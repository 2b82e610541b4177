/*
 * Builds the runtime outfit description for human NPCs: a list of coloured textures plus the
 * equipment items to attach. The outfit-entity path walks HumanNeededTypes and resolves each
 * texture through GetTextureEntity, which takes an explicit ID, a criteria match checked by
 * TextureSuits, or a random randomizable texture. HasColorOverride then picks each texture's
 * colour, a beard entry is appended, and items come from GetPeopleItemEntities. The interaction
 * path produces only a gender-specific suit and items built from parallel item and bone lists.
 * Items attached to a bone other than their own slot are swapped for copies cached in a static
 * dictionary shared by every generator instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using BRARIMEX.Extensions;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Game.AI;
using Brineria.Game.AI.Runtime;
using Brineria.IO;
using BRARIMEX.Data;
using Brineria.Game.Data;

namespace Brineria.Game.AI {
    public partial class OutfitParameterGenerator {

        #region Constructors and Properties

        /// <summary>
        /// Backing field for Mono, filled on the first read of Mono and reused after that, so the
        /// constructor's config load happens once for that shared instance.
        /// </summary>
        protected static OutfitParameterGenerator mono;
        public static OutfitParameterGenerator Mono {
            get { return mono ?? (mono = new OutfitParameterGenerator()); }
        }

        /// <summary>
        /// Loads the outlook config and fixes which base texture types are generated and in what
        /// order.
        /// </summary>
        public OutfitParameterGenerator() {
            OutlookCofig   = ConfigFile<NpcOutlookConfig>.SafeLoad();
            // This order is the order of entries in outfitTextures, with the beard always appended
            // after them; Hair must stay in the list for the beard to pick up the hair colour.
            HumanNeededTypes = new List<OutfitTextureType>() {
                OutfitTextureType.Skin,
                OutfitTextureType.Face,
                OutfitTextureType.Suit,
                OutfitTextureType.Hair
            };
        }

        NpcOutlookConfig OutlookCofig { get; set; }

        /// <summary>
        /// Keyed by the original entity and the bone name; being static, one copy per pair is
        /// shared by all instances and all characters built from it.
        /// </summary>
        static readonly Dictionary<(PeopleItemEntity, string), PeopleItemEntity> slottedItems = new Dictionary<(PeopleItemEntity, string), PeopleItemEntity>();

        #endregion

        public List<OutfitTextureType> HumanNeededTypes { get; set; }

        /// <summary>
        /// Returns the first matching texture entity, or null when none matches.
        /// </summary>
        public OutfitTextureEntity Get(Predicate<OutfitTextureEntity> predicate) {
            return GameData.OutfitTextureEntities.FirstOrDefault((x) => predicate(x));
        }

        public List<OutfitTextureEntity> GetMany(Predicate<OutfitTextureEntity> predicate) {
            return GameData.OutfitTextureEntities.Where(x => predicate(x)).ToList();
        }

        #region Operations

        /// <summary>
        /// Only the classifier's gender is used; everything else comes from the outfit entity.
        /// </summary>
        public OutfitParameter GenerateHumanOutfitterParameter(OutfitEntity outfitEntity, CreatureClassifier classifier) {
            NpcGender gender = classifier.gender;

            return GenerateHumanOutfitterParameter(outfitEntity, gender);
        }

        public OutfitParameter GenerateHumanOutfitterParameter(OutfitEntity outfitEntity, NpcGender gender) {
            // A null outfit yields null with a logged error, so callers must handle a null
            // parameter.
            if (outfitEntity == null) {
                Debug.LogError("Trying to pass null outfit entity");
                return null;
            }
            OutfitParameter parameter = new Brineria.Game.AI.Runtime.OutfitParameter();

            NpcOutlookConfig npcOutlookConfig = ConfigService.NpcOutlookConfig;
            parameter.outfitTextures = new List<OutfitTexture>();

            // A beard is wanted when the outfit lists a Beard texture or on a 10% roll (for
            // example Random.value 0.05); it is still applied only to males further down.
            bool createBeard = false;
            createBeard |= outfitEntity.outfitTextureInfos.Exists(x => x.textureType == OutfitTextureType.Beard);
            createBeard |= UnityEngine.Random.value < 0.1f; // default probability of beard

            // create base textures. Skin, face and suit
            OutfitTexture outfitTextureToSetHair = null;
            for (int i = 0; i < HumanNeededTypes.Count; i++) {
                OutfitTextureType texType = HumanNeededTypes[i];
                OutfitTextureInfo textureInfo = null;

                // get the actual texture entity 
                OutfitTextureEntity texEntity = GetTextureEntity(outfitEntity, texType, out textureInfo);
               
                // A type with no resolvable texture is skipped, so the result may lack, say, a
                // Face entry rather than hold an empty one.
                if (texEntity == null)
                    continue;

                // determine if texture contains the color override
                Color colorOverride = new Color();
                // When there is no override the colour stays at the zero Color set just above.
                bool hasColorOverride = HasColorOverride(texType, textureInfo, out colorOverride);

                OutfitTexture outfitTexture = new OutfitTexture(texEntity);
                outfitTexture.hasColorOverride = hasColorOverride;
                outfitTexture.color = colorOverride;
                outfitTexture.textureType = texType;

                // Remembered so the beard can reuse the hair colour.
                if (texType == OutfitTextureType.Hair)
                    outfitTextureToSetHair = outfitTexture;

                parameter.outfitTextures.Add(outfitTexture);
            }

            // The beard copies the hair texture's colour even when that texture has no override,
            // in which case the colour is the zero Color; only a missing hair entry falls back to
            // the config's default hair colour.
            if (createBeard && gender == NpcGender.Male) {
                Color beardColor = npcOutlookConfig.defaultHairColor;
                if (outfitTextureToSetHair != null)
                    beardColor = outfitTextureToSetHair.color;

                // apply beard
                OutfitTextureInfo beardTextureInfo = null;
                // Looked up like any other type, so a Beard texture info on the outfit controls
                // which beard is used.
                OutfitTextureEntity beardEntity = GetTextureEntity(outfitEntity, OutfitTextureType.Beard, out beardTextureInfo);
                OutfitTexture beardOutfitTexture = new OutfitTexture(beardEntity);
                beardOutfitTexture.textureType = OutfitTextureType.Beard;
                beardOutfitTexture.hasColorOverride = true;
                beardOutfitTexture.color = beardColor;
                parameter.outfitTextures.Add(beardOutfitTexture);
            }
            else {
                // Off texture
                OutfitTexture beardOutfitTexture = new OutfitTexture(null);
                // Females and beardless males still get a Beard entry, with no entity and a fully
                // transparent colour, so every result from this overload has a beard slot.
                beardOutfitTexture.textureType = OutfitTextureType.Beard;
                beardOutfitTexture.hasColorOverride = true;
                beardOutfitTexture.color = new Color(0f, 0f, 0f, 0f);
                parameter.outfitTextures.Add(beardOutfitTexture);
                
            }

            // Equipment may be null, in which case items ends up null.
            CreatureEquipmentEntity creatureEquipmentEntity = outfitEntity.equipment;
            List<PeopleItemEntity> items = GetPeopleItemEntities(creatureEquipmentEntity);
            parameter.items = items;

            return parameter;
        }

        /// <summary>
        /// Returns null, not an empty list, when there is no equipment or no items; item IDs absent
        /// from GameData.PeopleItems are dropped silently, and the rest keep their order.
        /// </summary>
        public List<PeopleItemEntity> GetPeopleItemEntities(CreatureEquipmentEntity creatureEquipmentEntity) {
            List<PeopleItemEntity> items = null;
            if (creatureEquipmentEntity != null
                && !creatureEquipmentEntity.items.IsNullOrEmpty()) {
                items = new List<PeopleItemEntity>();
                // Get Actual People Items
                for (int i = 0; i < creatureEquipmentEntity.items.Count; i++) {
                    CreatureEquipmentItemEntity itemEntity = creatureEquipmentEntity.items[i];
                    PeopleItemEntity peopleItem = GameData.PeopleItems.items.FirstOrDefault(x => x.id == itemEntity.itemID);
                    if (peopleItem != null) {
                        // A bone other than the item's own slot goes on a copy, one per item and
                        // bone, so the shared entity from GameData.PeopleItems and the characters
                        // made before keep their slots, and holders of the same copy share its pool.
                        if (peopleItem.slot != itemEntity.attachName) {
                            // Example: an item whose slot is "R_Ladon" attached to "Golova" gives
                            // the key (item, "Golova"); the copy is made on first use and returned
                            // again by later calls, while an item attached to its own slot is used
                            // as is.
                            var key = (peopleItem, itemEntity.attachName);
                            if (!slottedItems.TryGetValue(key, out var slotted))
                                slottedItems.Add(key, slotted = new PeopleItemEntity() { name = peopleItem.name, id = peopleItem.id, prefab = peopleItem.prefab, pose = peopleItem.pose, slot = itemEntity.attachName, tags = peopleItem.tags, EntityStatus = peopleItem.EntityStatus });
                            peopleItem = slotted;
                        }
                        items.Add(peopleItem);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Builds only a suit texture, tinted with the default skin colour, and leaves
        /// outfitTextures null when there is no suit; no skin, face, hair or beard entries are
        /// produced here.
        /// </summary>
        public OutfitParameter GenerateHumanOutfitterParameter(InteractionEntity interaction, CreatureClassifier classifier) {

            OutfitParameter parameter = new OutfitParameter();
            List<OutfitTexture> textures = null;
            // The gender decides which of the interaction's two suit IDs is used.
            int textureID = (classifier.gender == NpcGender.Male) ? interaction.maleSuitTextureID : interaction.femaleSuitTextureID;
            OutfitTexture suitTexture = GetOutfitSuit(textureID);
            if (suitTexture != null) {
                suitTexture.hasColorOverride = true;
                suitTexture.color = NpcOutlookConfig.Mono.defaultSkinColor;
                textures = new List<OutfitTexture>() { suitTexture };
            }
            parameter.outfitTextures = textures;
            // Construct Equipment Entity
            CreatureEquipmentEntity creatureEquipmentEntity = GenerateEquipmentItemEntity(interaction);
            // People Items
            List<PeopleItemEntity> items = GetPeopleItemEntities(creatureEquipmentEntity);

            parameter.items = items;
            return parameter;
        }

        /// <summary>
        /// Pairs interaction.items with attachBones by index, so attachBones must hold at least as
        /// many entries as items; a null or empty item list gives null.
        /// </summary>
        public CreatureEquipmentEntity GenerateEquipmentItemEntity(InteractionEntity interaction) {
            if (interaction.items.IsNullOrEmpty()) {
                return null;
            }

            CreatureEquipmentEntity creatureEquipmentEntity = new CreatureEquipmentEntity();
            for (int i = 0; i < interaction.items.Count; i++) {
                CreatureEquipmentItemEntity itemEntity = new CreatureEquipmentItemEntity();
                int id = interaction.items[i];
                itemEntity.attachName = interaction.attachBones[i];
                itemEntity.itemID = id;
                // The list is created on the first item, and since the loop runs at least once
                // here, a returned entity always has a non-null items list.
                if (creatureEquipmentEntity.items == null) {
                    creatureEquipmentEntity.items = new List<CreatureEquipmentItemEntity>();
                }
                creatureEquipmentEntity.items.Add(itemEntity);
            }
            return creatureEquipmentEntity;

        }

        /// <summary>
        /// A custom colour comes from the outfit; skin and hair otherwise take a random or the
        /// default colour of the outlook config. Other textures keep their own colours.
        /// </summary>
        protected bool HasColorOverride(OutfitTextureType textureType, OutfitTextureInfo textureInfo, out Color color) {
            color = new Color();
            // A missing texture info counts as Default mode.
            var mode = textureInfo != null ? textureInfo.colorType : TextureColorMode.Default;
            // A Custom colour applies to any texture type, not only skin and hair.
            if (mode == TextureColorMode.Custom) {
                color = textureInfo.color;
                return true;
            }
            if (textureType != OutfitTextureType.Skin && textureType != OutfitTextureType.Hair)
                return false;
            NpcOutlookConfig config = ConfigService.NpcOutlookConfig;
            // Without an outlook config, skin and hair get no override.
            if (config == null)
                return false;
            bool skin = textureType == OutfitTextureType.Skin;
            List<Color> colors = skin ? config.skinColors : config.hairColors;
            // Example: Random mode with 3 hair colours draws Random.Range(0, 3), so index 0 to 2
            // because the integer upper bound is exclusive; an empty or missing list falls back to
            // the default colour.
            if (mode == TextureColorMode.Random && colors != null && colors.Count > 0)
                color = colors[UnityEngine.Random.Range(0, colors.Count)];
            else
                color = skin ? config.defaultSkinColor : config.defaultHairColor;
            return true;
        }

        private OutfitTexture GetOutfitSuit(int suitID) {
            // A non-positive ID means no suit and is not logged; an unknown positive ID is logged
            // as an error.
            if (suitID <= 0) {
                return null;
            }
            OutfitTextureEntity suitEntity = GameData.OutfitTextureEntities.GetByID(suitID);
            if (suitEntity == null) {
                Debug.LogError($"Cannot get outfit texture by id {suitID} ");
                return null;
            }
            return new OutfitTexture(suitEntity) { textureType = OutfitTextureType.Suit };
        }

        /// <summary>
        /// Three routes: with no info for the type, a random randomizable texture allowed for the
        /// outfit base; with a positive textureID, a direct lookup that ignores base and
        /// attributes; otherwise a random pick among textures that TextureSuits accepts.
        /// </summary>
        public OutfitTextureEntity GetTextureEntity(OutfitEntity outfitEntity, OutfitTextureType textureType, out OutfitTextureInfo textureInfo) {
            OutfitTextureEntity result = null;
            // If several infos share the type, the first one wins.
            textureInfo = outfitEntity.outfitTextureInfos.FirstOrDefault(x => x.textureType == textureType);
            if (textureInfo == null) {
                // get a random texture of the given type
                result = GetMany(x =>
                    x.type == textureType &&
                    x.randomizable &&
                    x.outfitBases.Contains(outfitEntity.outfitBaseEntityID))
                    .GetRandom();
            }
            else {
                if (textureInfo.textureID > 0) {
                    result = GetByID(textureInfo.textureID);
                }
                else {
                    // if the texture ID is not set, use criteria solve for it
                    DynamicArray<OutfitTextureEntity> suitableTextures = DynamicArray<OutfitTextureEntity>.Lazy.Get();
                    foreach (OutfitTextureEntity textureEntity in GameData.OutfitTextureEntities) {
                        if (TextureSuits(textureInfo, outfitEntity, textureEntity)) {
                            suitableTextures.Add(textureEntity);
                        }
                    }
                    result = suitableTextures.GetRandom();
                    DynamicArray<OutfitTextureEntity>.Lazy.Return(suitableTextures);
                }
            }
            return result;
        }

        /// <summary>
        /// A texture suits when its type matches, its bases include the outfit's base, it has every
        /// "always" attribute and none of the "never" attributes; a null or empty set adds no
        /// constraint. Example: always {A} and never {B} accept attributes {A, C} and reject {A,
        /// B}.
        /// </summary>
        protected bool TextureSuits(OutfitTextureInfo textureInfo, OutfitEntity outfitEntity, OutfitTextureEntity textureEntity) {
            if (textureEntity.type != textureInfo.textureType)
                return false;

            if (!textureEntity.outfitBases.Contains(outfitEntity.outfitBaseEntityID))
                return false;

            if (textureInfo.always != null && textureInfo.always.Count > 0 && !textureInfo.always.IsSubsetOf(textureEntity.attributes))
                return false;

            if (textureInfo.never != null && textureInfo.never.Count > 0 && textureInfo.never.Overlaps(textureEntity.attributes))
                return false;

            return true;
        }

        public OutfitTextureEntity GetByID(int id) {
            return GameData.OutfitTextureEntities.GetByID(id);
        }

        /// <summary>
        /// The returned info pins both the type and the ID, so GetTextureEntity later resolves it
        /// by direct lookup when the ID is positive.
        /// </summary>
        public OutfitTextureInfo FromTextureEntity(OutfitTextureEntity entity) {
            if (entity == null)
                return null;

            return new OutfitTextureInfo() {
                textureType = entity.type,
                textureID = entity.ID
            };
        }

        #endregion
    

    }

    /// <summary>
    /// Bone name strings used for attaching items; the fields are static and writable, so they can
    /// be changed at runtime.
    /// </summary>
    public static class PeopleItemPosition {
        public static string LeftHand  = "L_Ladon";
        public static string RightHand = "R_Ladon";
        public static string Head      = "Golova";
        public static string Spine     = "Root1";
        public static string Chest     = "Root2";
        public static string Position  = "skelet";
        public static string Hips      = "Root";
        public static string LeftItem  = "attach_l";
        public static string RightItem = "attach_r";
        public static string None = string.Empty;

        /// <summary>
        /// Maps indices 0 to 8 to the names above; any other index gives an empty string, the same
        /// value as None.
        /// </summary>
        public static string FromInt(int index) {
            switch (index) {
                case 0:  return LeftHand;
                case 1:  return RightHand;
                case 2:  return Head;
                case 3:  return Spine;
                case 4:  return Chest;
                case 5:  return Position;
                case 6:  return Hips;
                case 7:  return LeftItem;
                case 8:  return RightItem;
                default: return string.Empty;
            }
        }
    }

    [Serializable]
    public class PeopleItemPositionSetting {
        public string customName;
        public PeopleItemPositionSetting() { }
        /// <summary>
        /// The serialized form is just customName, and Deserialize wraps the string back, so a
        /// round trip keeps the value, including null.
        /// </summary>
        public string Serialize() {
            return customName;
        }
        public static PeopleItemPositionSetting Deserialize(string data) {
            return new PeopleItemPositionSetting() { customName = data };
        }
    }
}
