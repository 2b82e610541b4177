/*
 * Holds outfit settings loaded from the Resources/Settings path named on the class, and offers two
 * lookups. One builds a resource path for a texture from its category, gender and name. The other
 * scans the global creature list for professional identifiers. Neither method reads the config's
 * own lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CityBuilder.Buildings.Wrappers;
using Brineria.IO;
using Brineria.ResourceSystem;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.AI
{
    [ConfigPath("Resources/Settings/NpcOutfitConfig")]
    public class NpcOutfitConfig : ConfigFile<NpcOutfitConfig>
    {
        public List<AutomationAnimationSettings> animationSettings;
        public List<CarEntry> carEntries;
        public List<WaypointOutfitCategory> waypointCategories = new List<WaypointOutfitCategory>();

        public NpcOutfitConfig() : base()
        {
        }

        /// <summary>
        /// Builds OutfitTextures/&lt;category&gt;/&lt;gender&gt;/&lt;texture name&gt;, with the
        /// gender lowercased from its enum name. For example, Hair, Male and a texture named h01
        /// give OutfitTextures/haircuts/male/h01.
        /// </summary>
        public string GetPathFromTextureEntity(Texture2D texture2D, NpcGender sex, OutfitTextureType outfitTexture)
        {
            string firstFolder = "OutfitTextures";

            string secondFolder = "ERROR_FOLDER";
            switch (outfitTexture)
            {
                // None keeps the ERROR_FOLDER placeholder in the path, while values outside the
                // enum throw.
                case OutfitTextureType.None:
                    break;
                case OutfitTextureType.Skin:
                    secondFolder = "skins";
                    break;
                case OutfitTextureType.Face:
                    secondFolder = "emotions";
                    break;
                case OutfitTextureType.Suit:
                    secondFolder = "suits";
                    break;
                case OutfitTextureType.Beard:
                    secondFolder = "beards";
                    break;
                case OutfitTextureType.Hair:
                    secondFolder = "haircuts";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Relies on enum names matching folder names once lowercased, so renaming an NpcGender
            // member changes the path.
            string genderFolder = sex.ToString().ToLower();

            string textureName = texture2D.name;

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(firstFolder);
            stringBuilder.Append("/");
            stringBuilder.Append(secondFolder);
            stringBuilder.Append("/");
            stringBuilder.Append(genderFolder);
            stringBuilder.Append("/");
            stringBuilder.Append(textureName);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns the identifierID of every Professional creature in GameData.CreatureEntities, in
        /// list order. Null creatures and creatures without a classifier are skipped, and duplicate
        /// IDs are kept.
        /// </summary>
        public List<int> GetAllProfIds()
        {
            var professionals = new List<int>();

            var creatures = GameData.CreatureEntities;
            foreach (var creature in creatures)
            {
                if (creature == null)
                    continue;

                var creatureClassifier = creature.creatureClassifier;
                if (creatureClassifier == null)
                    continue;

                if (creatureClassifier.creatureSubtype != CreatureSubtype.Professional)
                    continue;

                professionals.Add(creatureClassifier.identifierID);
            }

            return professionals;
        }
    }
}
