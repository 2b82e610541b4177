using Brineria.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace Brineria.Game.Xml
{
    /// <summary>A xml converter for <see cref="GameTriggerEntity"/>.</summary>
    public class GameTriggerEntityXml : XConverter<GameTriggerEntity>
    {
        #region Public Static Variables

        /// <summary>The &apos;type&apos; attribute in the element.</summary>
        public XName xType = "type";

        /// <summary>The &apos;value&apos; attribute in the element.</summary>
        public XName xValue = "value";

        /// <summary>The &apos;lookInThePast&apos; attribute in the element.</summary>
        public XName xLookInThePast = "lookInThePast";

        #endregion
        #region Public Static Properties

        /// <summary>Gets the default converter.</summary>
        /// <value>A valid converter instance.</value>
        public static GameTriggerEntityXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new GameTriggerEntityXml());
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>Initializes a new instance of the <see cref="GameTriggerEntityXml"/> class.</summary>
        public GameTriggerEntityXml() : this("GameTrigger")
        {
        }

        /// <summary>Initializes a new instance of the <see cref="GameTriggerEntityXml"/> class.</summary>
        /// <param name="name">The name of the root element.</param>
        public GameTriggerEntityXml(string name) : base(name)
        {
            // The nested entity reference is read from the 'entity' and 'objectid' attributes on
            // the same element as the trigger.
            gameEntityXml = new GameEntityXml
            {
                xType = "entity",
                xID = "objectid"
            };
        }

        #endregion

        #region Protected Static Variables

        /// <summary>The shared instance.</summary>
        protected static GameTriggerEntityXml defaultConverter;

        #endregion

        #region Public Instance Variables

        /// <summary>A converter for the &apos;entity&apos; of a trigger.</summary>
        public GameEntityXml gameEntityXml;

        #endregion

        #region Public Methods

        /// <summary>Converts the specified element to an entity.</summary>
        /// <param name="xml">The element.</param>
        /// <returns>A valid entity parsed from the specified element; or null if the element is invalid.</returns>
        public override GameTriggerEntity ToObject(XElement xml)
        {
            // Without a numeric 'type' the element is rejected before the entity or value is read.
            int? intType = xml.Attribute(xType).AsInt();
            if (!intType.HasValue)
            {
                return null;
            }
            GameEntity entity = gameEntityXml.ToObject(xml);
            // A missing 'value' counts as 0, which for level and count triggers means the bound is
            // already met.
            int value = xml.Attribute(xValue).AsInt() ?? 0;
			
			// The type-specific entity is built first because LookIntoThePast can only be set on a
			// non-null result.
			GameTriggerEntity result = GameTriggerEntity(intType.Value, entity, value);
			if (result == null)
			{
				return null;
			}
			result.LookIntoThePast = xml.Attribute(xLookInThePast).AsBool() ?? false;
			return result;
        }
		
		/// <summary>
		/// Maps the numeric type code from the XML onto concrete trigger classes; city triggers
		/// store the value as a count.
		/// </summary>
		private static GameTriggerEntity GameTriggerEntity(int intType, GameEntity entity, int value)
		{
			CMSTriggerType type = (CMSTriggerType)intType;
            switch (type)
            {
				case CMSTriggerType.PlayerLevelUp:
					return new PlayerTriggerEntity
					{
						type = PlayerTriggerEntity.PlayerTriggerType.LevelGreaterOrEqual,
						entity = entity,
						value = value
					};
                case CMSTriggerType.PlayerTaskComplete:
					return new PlayerTriggerEntity
					{
						type = PlayerTriggerEntity.PlayerTriggerType.CompleteQuest,
						entity = entity,
						value = value
					};
                case CMSTriggerType.PlayerMinItem:
                    return new PlayerInventoryTriggerEntity
					{
						type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.ItemMinBound,
						entity = entity,
						value = value
					};
                case CMSTriggerType.PlayerMaxItem:
                    return new PlayerInventoryTriggerEntity
					{
						type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.ItemMaxBound,
						entity = entity,
						value = value
					};
                case CMSTriggerType.PlayerItemAdvance:
                    return new PlayerInventoryTriggerEntity
					{
						type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.ItemAdvance,
						entity = entity,
						value = value
					};
                case CMSTriggerType.BuildBuilding:
					return new CityTriggerEntity
					{
						type = CityTriggerEntity.CityTriggerType.BuildBuilding,
						entity = entity,
						count = value
					};
				case CMSTriggerType.OpenBuilding:
					return new CityTriggerEntity
					{
						type = CityTriggerEntity.CityTriggerType.OpenBuilding,
						entity = entity,
						count = value
					};
                // Unknown codes, StorageOversize included, log an error and return null, so the
                // element is skipped rather than throwing.
                default:
                    Debug.LogError("Unsupported trigger type " + type);
                    break;
            }
			return null;
		}

        /// <summary>
        /// The numeric values are read directly from the data and must not be renumbered.
        /// </summary>
        public enum CMSTriggerType
        {
			PlayerLevelUp = 1,
			PlayerTaskComplete = 2,
			PlayerMinItem = 3,
			PlayerMaxItem = 4,
			PlayerItemAdvance = 5,
			BuildBuilding = 6,
			OpenBuilding = 7,
			StorageOversize = 8
        }
        #endregion
    }
}
