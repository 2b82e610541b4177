/*
 * Converts waypoint groups between a list and XML with a converter the caller must supply, since
 * none is chosen by default; Load fills a reused list from the document's root, and Save replaces
 * document with a new one rooted at Jobs.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class WaypointEntityXFile : XFile
    {
        public WaypointEntityXFile(XConverter<WaypointGroupEntity> converter)
        {
            this.converter = converter;
        }

        public List<WaypointGroupEntity> waypoints;
        public XConverter<WaypointGroupEntity> converter;

        public override bool Load()
        {
            if(waypoints != null)
                waypoints.Clear();
            else
                waypoints = new List<WaypointGroupEntity>();

            converter.ToObjects(document.Root, waypoints);

            return true;
        }

        public override bool Save()
        {
            // Any document loaded earlier is discarded and replaced.
            document = new XDocument(new XElement("Jobs"));
            converter.SerializeTo(document, waypoints);
            return true;
        }
    }
}
