/*
 * Reads and writes one outfit texture record as attributes of a single element, named
 * "OutfitTexture" by default. ToObject fills the ID, path, texture ID, type, randomize flag, tags
 * and a space-separated list of outfit base IDs, using -1, 0 or false for missing values. ToXml
 * writes the same attributes but leaves out tags and bases when they are empty.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Brineria.Game.AI;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class OutfitTextureEntityXml : XConverter<OutfitTextureEntity>
	{
		public string XID = "id";
		public string XGender = "sex";
		public string XPath = "path";
		public string XRandomize = "randomize";
		public string XTags = "attributes";
		public string XTextureID = "textureID";
		public string XType = "textureType";
		public string XOutfitBases = "model_id";
		
		public char TagDelimiter = ' ';
		
		protected static OutfitTextureEntityXml defaultConverter;
		
		public OutfitTextureEntityXml(XName name) : base(name)
		{
		}
		
		public OutfitTextureEntityXml() : this("OutfitTexture") {}
		
		public static OutfitTextureEntityXml Default { get { return defaultConverter ?? (defaultConverter = new OutfitTextureEntityXml()); } }
		
		public override OutfitTextureEntity ToObject(XElement xml)
		{
			var entity = new OutfitTextureEntity();	
			entity.uniqueID = (int?)xml.Attribute(XID) ?? -1;
			entity.path = (string) xml.Attribute(XPath);
			entity.textureID = (int?)xml.Attribute(XTextureID) ?? -1;
			entity.type = (OutfitTextureType) ((int?)xml.Attribute(XType) ?? 0);
			// The bool cast on an attribute accepts "1" and "0" as well as "true" and "false",
			// which matches the 1 or 0 that ToXml writes.
			entity.randomizable = (bool?)xml.Attribute(XRandomize) ?? false;

            string tagsString = (string)xml.Attribute(XTags);
            // HACK: Faster than resaving the files. If this is changed, make sure this is checked.
            if (entity.uniqueID == 99 || entity.uniqueID == 100 || entity.uniqueID == 59 || entity.uniqueID == 60)
            {
                tagsString = "SUMMER";
            }
            entity.attributes = ObjectWithTags.Parse(tagsString, this.TagDelimiter);

			// The model_id text is split on the tag delimiter, a space, and each piece is parsed
			// with int.TryParse, so "3 7" reads as bases 3 and 7.
			entity.outfitBases = XmlFormat.Split<int>((string)xml.Attribute(XOutfitBases) ?? string.Empty, this.TagDelimiter, int.TryParse);
			return entity;
		}

        public override XElement ToXml(OutfitTextureEntity value)
        {
			// XAttribute does not accept a null value, so a texture with a null path throws here.
			var node = new XElement(this.XName, 
                new XAttribute(this.XPath, value.path), 
                new XAttribute(this.XID, value.uniqueID),
				new XAttribute(this.XTextureID, value.textureID),
				new XAttribute(this.XType, (int)value.type),
				new XAttribute(this.XRandomize, value.randomizable ? 1 : 0) );
			
			if ( value.attributes != null && value.attributes.Count > 0)
				node.Add( new XAttribute(this.XTags, value.attributes));
			
			if ( value.outfitBases != null && value.outfitBases.Count > 0)
				node.Add( new XAttribute(this.XOutfitBases, value.outfitBases.Aggregate(string.Empty, (s1, s2) => { return string.IsNullOrEmpty(s1) ? s2.ToString() : s1 + " " + s2; })));

			return node;
		}

	}
}
