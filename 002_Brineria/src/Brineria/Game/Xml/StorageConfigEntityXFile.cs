/*
 * Loads storage config entities from the document's root into a list through a public converter,
 * preset to the shared storage config converter; Save returns false.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class StorageConfigEntityXFile : XFile
    {
        public StorageConfigEntityXFile() : base ()
        {
            converter = StorageConfigEntityXml.Default;
        }

        public List<StorageConfigEntity> storageConfigs;
        public XDocument xml;
        public XConverter<StorageConfigEntity> converter;


        public override bool Load()
        {
            if(storageConfigs != null)
                storageConfigs.Clear();
            else
                storageConfigs = new List<StorageConfigEntity>();

            // The converter must still be non-null here; setting it to null after construction
            // makes this call throw.
            converter.ToObjects(document.Root, storageConfigs);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
