/*
 * Maps character status types and emotion types to icon prefabs. Deserialize fills two record
 * lists from XML. The first GetStatusIcon or GetEmotionIcon call loads every listed prefab from
 * Resources under PeopleIcons/ and caches them in a dictionary. Deserialize clears those caches,
 * so it is meant to run before lookups; a lookup made earlier caches an empty map until the next
 * Deserialize.
 */
using System.Collections.Generic;
using BRARIMEX;
using System.Xml.Linq;
using Brineria.Game.AI;
using UnityEngine;

namespace Brineria.Game
{
    public class PeopleIconsEntity
    {
        /// <summary>
        /// Folder prefix within Resources that is prepended to each record's prefab name.
        /// </summary>
        public static readonly string ResourcePath = "PeopleIcons/";

        private const string TypeXName = "type";

        public List<CharacterIconData> statusIcons = new List<CharacterIconData>();

        public List<EmotionIconData> emotionIcons = new List<EmotionIconData>();

        private Dictionary<CharacterIconType, GameObject> statusMap;

        private Dictionary<EmotionType, GameObject> emotionMap;

        /// <summary>
        /// Builds the whole status map on the first call. A later record with the same icon type
        /// replaces an earlier one, and a prefab that Resources cannot find is stored as null.
        /// </summary>
        public GameObject GetStatusIcon(CharacterIconType iconType)
        {
            if (statusMap == null)
            {
                statusMap = new Dictionary<CharacterIconType, GameObject>();

                foreach (var iconData in statusIcons)
                {
                    var statusIcon = Resources.Load<GameObject>(ResourcePath + iconData.prefab);
                    statusMap[iconData.iconType] = statusIcon;
                }
            }

            return statusMap.TryGet(iconType);
        }

        /// <summary>
        /// Same lazy build as GetStatusIcon, keyed by emotion.
        /// </summary>
        public GameObject GetEmotionIcon(EmotionType emotion)
        {
            if (emotionMap == null)
            {
                emotionMap = new Dictionary<EmotionType, GameObject>();

                foreach (var iconData in emotionIcons)
                {
                    var emotionIcon = Resources.Load<GameObject>(ResourcePath + iconData.prefab);
                    emotionMap[iconData.emotion] = emotionIcon;
                }
            }

            return emotionMap.TryGet(emotion);
        }

        /// <summary>
        /// Clears the lists and caches before parsing, so malformed XML leaves both lists empty and
        /// returns without error. Each child element needs an integer type attribute; elements
        /// whose type is neither Status nor Emotion are skipped.
        /// </summary>
        public void Deserialize(string data)
        {
            statusIcons.Clear();
            emotionIcons.Clear();

            statusMap = null;
            emotionMap = null;

            XDocument doc;
            try
            {
                doc = XDocument.Parse(data);
            }
            catch
            {
                return;
            }

            XElement root = doc.Root;

            foreach (XElement el in root.Elements())
            {
                // The explicit int conversion throws if the type attribute is missing.
                var type = (CharacterIconRecordType)(int)el.Attribute(TypeXName);

                switch (type)
                {
                    case CharacterIconRecordType.Status:
                        var status = CharacterIconData.Deserialize(el);

                        statusIcons.Add(status);

                        break;
                    case CharacterIconRecordType.Emotion:

                        var emotion = EmotionIconData.Deserialize(el);

                        emotionIcons.Add(emotion);

                        break;
                }
            }
        }

    }

    public class CharacterIconData
    {
        public CharacterIconType iconType;
        public string prefab;

        /// <summary>
        /// Reads the icontype and prefab attributes; a missing prefab attribute becomes null, while
        /// a missing icontype throws.
        /// </summary>
        public static CharacterIconData Deserialize(XElement xml)
        {
            var entity = new CharacterIconData
            {
                iconType = (CharacterIconType)(int)xml.Attribute("icontype"),
                prefab = (string)xml.Attribute("prefab")
            };
            return entity;
        }

    }

    public class EmotionIconData
    {
        public EmotionType emotion;
        public string prefab;

        /// <summary>
        /// Reads the emotion from the same icontype attribute name that status records use.
        /// </summary>
        public static EmotionIconData Deserialize(XElement xml)
        {
            var entity = new EmotionIconData
            {
                emotion = (EmotionType)(int)xml.Attribute("icontype"),
                prefab = (string)xml.Attribute("prefab")
            };
            return entity;
        }

    }
}
