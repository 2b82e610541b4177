/*
 * Builds a StorageLevelsEntity by parsing the Level children into a pooled temporary array and
 * adding each entry to the result in document order. The borrowed array is then returned to the
 * pool.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class StorageLevelsEntityXml : Brineria.Xml.XConverter<StorageLevelsEntity>
	{
		protected static StorageLevelsEntityXml defaultConverter;

		public static StorageLevelsEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new StorageLevelsEntityXml()); }
		}

		public StorageLevelsEntityXml() : this("Storage")
		{
		}

		public XName xID = "id";

		public StorageLevelsEntityXml(string name) : base(name)
		{
		}

		public override StorageLevelsEntity ToObject(XElement xml)
		{
			var result = new StorageLevelsEntity();
			// The array is borrowed from a pool and must be handed back once the levels have been
			// copied out.
			var levels = BRARIMEX.Collections.DynamicArray<StorageLevelEntity>.Lazy.Get();
			StorageLevelEntityXml.Default.ToObjects(xml, levels);

			// Only the first size entries of the backing array are read.
			for (int i = 0; i < levels.size; i++)
			{
				result.AddLevel(levels.array[i]);
			}

			// The array goes back to the pool after the loop, because the loop still reads from
			// it.
			BRARIMEX.Collections.DynamicArray<StorageLevelEntity>.Lazy.Return(ref levels);

			return result;
		}
	}
}
