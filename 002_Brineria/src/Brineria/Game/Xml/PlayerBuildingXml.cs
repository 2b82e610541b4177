/*
 * Loads and saves a player's placed building as one "Building" element. Position, rotation, state,
 * slot type, floors and contract queue size are attributes. Construction modules and the
 * construction counter are child content, handled by PlayerConstructionModuleXml and
 * ConstructionCounterXml. Loading checks the base building ID against GameData.Buildings and
 * returns null when it is unknown, so callers must expect a null result.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using BRARIMEX.Extensions;
using Brineria.Xml;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml
{
    public class PlayerBuildingXml : XConverter<PlayerBuilding>
    {
        /// <summary>
        /// The default PlayerBuildingXml
        /// </summary>
        public static readonly PlayerBuildingXml Default = new PlayerBuildingXml();
        #region CTOR

        public PlayerBuildingXml() : this("Building") { }
        public PlayerBuildingXml(XName name) : base(name) { }

        public XName xID = "UID";
        public XName xBaseID = "ID";
        public XName xPositionX = "x";
        public XName xPositionY = "y";
        public XName xPositionZ = "z";
        public XName xRotation = "rotation";
        public XName xUpgrade = "upgrade";
        public XName xState = "state";
        public XName xSlotType = "slotType";
        public XName xFloors = "floors";
        public XName xContractQueueSize = "contractQueueSize";
        #endregion

		#region XConverter<PlayerBuilding> implementation
        public override PlayerBuilding ToObject(XElement xml)
        {
        int uid = (int?)xml.Attribute(xID) ?? -1;                     // ID
        int id = (int?)xml.Attribute(xBaseID) ?? -1;

        // lets use the public static NextID incrementer if we cannot obtain the ID
        if (uid <= -1) {
            uid = PlayerBuilding.UID.Next();                // Newly created building:  PlayerBuilding.UID.Next();
        }

        // A missing base ID is -1 and goes through the same lookup. An unknown ID logs an error
        // and the whole building is dropped.
        if (DataRepositoryExtensions.GetByID<BuildingEntity>(GameData.Buildings, id) == null) {
            Debug.LogError("NO BUILDING IN SAVE WITH BASE ID " + id);
            return null;
        }

        var building = new PlayerBuilding(uid, id) {
        PivotPoint = new Vector3(                           // Position == Pivot
        (float?)xml.Attribute(xPositionX) ?? 0f,
        (float?)xml.Attribute(xPositionY) ?? 0f,
        (float?)xml.Attribute(xPositionZ) ?? 0f),
        Rotation = (PlacableRotation) ((int?)xml.Attribute(xRotation) ?? 0),                                  // Rotation
        State = (BuildingState) (byte) ((int?)xml.Attribute(xState) ?? 0),                                                // State
        SlotType = (BuildingSlotType) (byte) ((int?)xml.Attribute(xSlotType) ?? 0),                                       // SlotType
        Floors = (int?)xml.Attribute(xFloors) ?? 0,                    // Floors
        };

        building.contractQueue.Capacity = (int?)xml.Attribute(xContractQueueSize) ?? 0;

        // Default the queue size to the number of free slots
        if (building.contractQueue.Capacity == 0) {
            // ToXml writes the queue size only when it is above zero, so a saved capacity of 0
            // comes back as the number of free slots at load time.
            building.contractQueue.Capacity = building.GetNumFreeSlots();
        }

        // MODULES
        foreach (var module in PlayerConstructionModuleXml.Default.ToObjects(xml)) {
        building.Layout.AddModule( module );

                }
        // The counter is read from the building's own element, which is where ToXml adds it.
        building.counter = ConstructionCounterXml.Default.ToObject(xml);

        return building;
        }

        public override XElement ToXml(PlayerBuilding value)
        {
            object[] attributes =
                {
                    new XAttribute(this.xID, value.ID),
                    new XAttribute(this.xBaseID, value.BuildingID),
                    new XAttribute(this.xPositionX, value.PivotPoint.x),
                    new XAttribute(this.xPositionY, value.PivotPoint.y),
                    new XAttribute(this.xPositionZ, value.PivotPoint.z),
                    new XAttribute(this.xRotation, (int) value.Rotation),
                    new XAttribute(this.xState, (byte)value.State),
                    new XAttribute(this.xFloors, value.Floors),
                    new XAttribute(this.xSlotType, (byte)value.SlotType)     // Slot types are saved as a byte 
                };

            var element = new XElement(XName, attributes );

            if ( value.contractQueue.Capacity > 0 )
                element.Add( new XAttribute(this.xContractQueueSize, value.contractQueue.Capacity));

            // Building slots are saved without module content.
            if ( !value.IsBuildingSlot() )
                PlayerConstructionModuleXml.Default.SerializeTo(element, value.Layout.Modules);
            
                
            // ConstructionCounterXml.ToXml returns null for an empty counter, and XElement.Add
            // ignores null, so no counter element is written in that case.
            element.Add( ConstructionCounterXml.Default.ToXml(value.Counter) );
            return element; 
        }
        #endregion
    }
}
