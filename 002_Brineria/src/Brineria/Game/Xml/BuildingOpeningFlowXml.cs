/*
 * Converts a building opening flow entity to and from a "Flow" element. The element holds the id
 * in a "UID" attribute and the status as an integer "Status" attribute. Saving passes the status
 * through AdjustValueBeforeSave, which rewrites some statuses to other numbers. Loading casts the
 * stored integer straight back, so a save-and-load pass can return a flow with a different status
 * than it had.
 */
using System;
using Brineria.Game.AI;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class BuildingOpeningFlowXml : XConverter<BuildingOpeningFlowEntity>
    {
        protected static BuildingOpeningFlowXml defaultConverter;

        public BuildingOpeningFlowXml() : this("Flow") { }

        public XName xID = "UID";
        public XName xStatus = "Status";

        public BuildingOpeningFlowXml(XName name) : base(name) { }

        public static BuildingOpeningFlowXml Default
        {
            // Created on first access and reused by every later caller.
            get { return defaultConverter ?? (defaultConverter = new BuildingOpeningFlowXml()); }
        }
        
        public override BuildingOpeningFlowEntity ToObject(XElement xml)
        {
            if (xml == null) return null;
            // An absent UID attribute reads as -1. Both that and an explicit -1 make the element
            // load as null instead of a flow.
            var id = (int?)xml.Attribute(xID) ?? -1;
            if (id == -1) return null;
            var flow = new BuildingOpeningFlowEntity
            {
                id = id,
                status = (BuildingOpeningFlowStatus)((int?)xml.Attribute(xStatus) ?? 0)
            };

            return flow;
        }

        public override XElement ToXml(BuildingOpeningFlowEntity value)
        {
            if (value == null)
                return null;

            var xml = new XElement(XName);
            xml.Add(new XAttribute(xID, value.id));
            xml.Add(new XAttribute(xStatus, AdjustValueBeforeSave(value.status)));
            return xml;
        }

        /// <summary>
        /// WaitingForPlacingFinish and WaitingForWorkerToArrive are saved as 5, and
        /// WaitingToBePlaced and WorkerArrivedOnChopper are saved as 0. Every other status,
        /// including the cases that only break, falls through to its own enum value.
        /// </summary>
        protected int AdjustValueBeforeSave(BuildingOpeningFlowStatus status)
        {
            switch (status)
            {
                case BuildingOpeningFlowStatus.None:
                    break;
                case BuildingOpeningFlowStatus.WaitingForPlacingFinish:
                    return 5;
                case BuildingOpeningFlowStatus.WaitingToBePlaced:
                    return 0;
                case BuildingOpeningFlowStatus.WaitingForConstructionFinish:
                    break;
                case BuildingOpeningFlowStatus.WaitingForWorkerToArrive:
                    return 5;
                case BuildingOpeningFlowStatus.SearchingForItems:
                    break;
                case BuildingOpeningFlowStatus.WorkerArrivedOnChopper:
                    return 0;
                default:
                    break;
            }
            return (int)status;
        }


    }
}
