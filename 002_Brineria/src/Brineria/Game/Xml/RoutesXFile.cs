/*
 * Reads route sections from the document's root into a reusable list with the shared route section
 * converter; Save writes nothing and returns false.
 */
using System.Collections.Generic;

using Brineria.Xml;


namespace Brineria.Game.Xml
{
    public class RoutesXFile : XFile
    {
        public List<RouteSection> sections;

        public RoutesXFile() : base ()
        {
        }

        public override bool Load()
        {
            if(sections != null) sections.Clear();
            else sections = new List<RouteSection>();

            var converter = RouteSectionXml.Default;
            converter.ToObjects(document.Root, sections);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
