/*
 * Reads tool entities from the document's root into a list via the shared tool converter, emptying
 * and reusing the list on reload; this class never sets its xml field, and Save returns false.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class ToolEntityXFile : XFile
    {
        public ToolEntityXFile()
        {
        }

        public List<ToolEntity> tools;
        public XDocument xml;

        public override bool Load()
        {
            if(tools != null)
                tools.Clear();
            else
                tools = new List<ToolEntity>();

            var converter = ToolEntityXml.Default;
            converter.ToObjects(document.Root, tools);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
