/*
 * Reads flow entities from the document's root into a list through the shared flow converter;
 * saving is not supported and Save reports false.
 */
using System.Collections.Generic;
using Brineria.Xml;
using Assets.Project.Game.Entity;

namespace Brineria.Game.Xml
{
    public class FlowEntityConfigXFile : XFile
    {
        public FlowEntityConfigXFile()
        {
        }

        public List<FlowEntity> flowEntities;

        public override bool Load()
        {
            // Clearing instead of replacing means a caller holding the list sees the reloaded
            // entries.
            if(flowEntities != null)
                flowEntities.Clear();
            else
                flowEntities = new List<FlowEntity>();

            var converter = FlowEntityXml.Default;
            converter.ToObjects(document.Root, flowEntities);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
