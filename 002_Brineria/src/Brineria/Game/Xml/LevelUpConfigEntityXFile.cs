/*
 * Loads level-up config entities from the document's root into a list through the shared
 * converter; this class never sets its xml field, and Save returns false without writing.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class LevelUpConfigEntityXFile : XFile
    {
        public LevelUpConfigEntityXFile()
        {
        }

        public List<LevelUpConfigEntity> levelUpConfig;
        public XDocument xml;

        public override bool Load()
        {
            // A second Load empties and refills the same list.
            if(levelUpConfig != null)
                levelUpConfig.Clear();
            else
                levelUpConfig = new List<LevelUpConfigEntity>();

            var converter = LevelUpConfigEntityXml.Default;
            converter.ToObjects(document.Root, levelUpConfig);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
