using System.Xml.Linq;
using Brineria.Xml;
using Brineria.Game.Data;
using Brineria.Game.Xml;

namespace Brineria.Game
{
    public class PlayerContractsSaveXFile : XFile
    {
        public PlayerContractsSave contents;

        public PlayerContractsSaveXFile() : base ()
        {
        }

        /// <summary>
        /// Returns false when there is no document or root, and leaves contents unchanged.
        /// </summary>
        public override bool Load()
        {
            if (document == null) return false;
            if (document.Root ==null) return false;

            contents = PlayerContractsSaveXml.Default.ToObject(document.Root);

            return true;
        }

        public override bool Save()
        {
            // An XDocument allows only one root element, so any existing root
            // is removed before the new one is added.
            if (document == null) document = new XDocument();
            if (document.Root != null) document.Root.Remove();
            document.Add(PlayerContractsSaveXml.Default.ToXml(contents));

            return true;
        }
    }
}
