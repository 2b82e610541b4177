/*
 * Loads quest entities from the document's root into a list and drops the list on disposal; Save
 * returns false.
 */
using System.Collections.Generic;

using Brineria.Xml;


namespace Brineria.Game.Xml
{
    public class QuestsXFile : XFile
    {
        public List<IQuestEntity> quests;

        public XConverter<IQuestEntity> questXml;

        public QuestsXFile() : base ()
        {
        }

        public override bool Load()
        {
            if(quests != null) quests.Clear();
            else quests = new List<IQuestEntity>();

            // A converter placed in questXml before Load takes precedence; when it is null the
            // shared quest converter is used.
            var converter =  questXml ?? QuestEntityXml.Default;
            converter.ToObjects(document.Root, quests);

            return true;
        }

        public override bool Save()
        {
            return false;
        }

        protected override void Dispose (bool disposing)
        {
            base.Dispose (disposing);

            if (disposing) {
                quests = null;
            }
        }
    }
}
