using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class PlayerSaveXFile : XFile
    {
		public PlayerSave playerSave;

        public PlayerSaveXFile() : base ()
        {
        }

		/// <summary>
		/// Returns false without a document or root, and keeps the previous playerSave.
		/// </summary>
		public override bool Load()
        {
			if (document == null) return false;
			if (document.Root ==null) return false;

			playerSave = PlayerSaveXml.Default.ToObject(document.Root);

			return true;
		}

		public override bool Save()
        {
			// An XDocument accepts a single root element, so any existing root is removed before
			// the new one is added.
			if (document == null) document = new XDocument();
			if (document.Root != null) document.Root.Remove();
			document.Add(PlayerSaveXml.Default.ToXml(playerSave));

			return true;
		}

        protected override void Dispose (bool disposing)
        {
            base.Dispose (disposing);

            if (disposing) {
            }
        }
    }
}
