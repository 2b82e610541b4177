/*
 * Converts a building's decor layout to and from a "Decors" element. Loading gathers child
 * elements named Decor, ActiveDecor and SimpleDecor into one DecorSaves list in that order, and
 * each entry points back at the layout. Saving writes every entry as a plain Decor element, so
 * after one save the three kinds are merged. A decor is identified by a positive point id, or by a
 * name when the point id is 0 or below.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BRARIMEX;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class PlayerConstructionDecorLayoutXml : XConverter<PlayerBuildingDecorLayout>
    {
        protected static PlayerConstructionDecorLayoutXml defaultConverter;

        public PlayerConstructionDecorLayoutXml() : this("Decors") { }

        public XName xSimpleDecor = "SimpleDecor";
        public XName xActiveDecor = "ActiveDecor";

        public XName xName = "name";
        public XName xDecor = "Decor";
        public XName xState = "state";
        public XName xIndex = "index";
        public XName xTickTime = "tickTime";
        public XName xPointId = "point";
        public PlayerConstructionDecorLayoutXml(XName name) : base(name) { }

        public static PlayerConstructionDecorLayoutXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new PlayerConstructionDecorLayoutXml()); }
        }

        public override PlayerBuildingDecorLayout ToObject(XElement xml)
        {
            var constructionDecorLayout = new PlayerBuildingDecorLayout();

			// A null element still yields a new layout rather than null. The module converter
			// depends on this when it sets the layout's back-reference.
			if (xml == null) return constructionDecorLayout;

			var normalDecorSaves = DecorSaves(xml, xDecor, constructionDecorLayout);
			// The first list becomes DecorSaves itself, and the later two lists are appended to
			// it.
			constructionDecorLayout.DecorSaves = normalDecorSaves;

			var activeDecorSaves = DecorSaves(xml, xActiveDecor, constructionDecorLayout);
			constructionDecorLayout.DecorSaves.AddRange(activeDecorSaves);

			var simpleDecorSaves = DecorSaves(xml, xSimpleDecor, constructionDecorLayout);
			constructionDecorLayout.DecorSaves.AddRange(simpleDecorSaves);
			return constructionDecorLayout;
		}

        private List<DecorSave> DecorSaves(XElement xml, XName name, PlayerBuildingDecorLayout layout)
        {
            var xOther = xml.Elements(name);
            var ret = new List<DecorSave>();
            foreach (var item in xOther)
            {
                var decorSave = new DecorSave
                {
                    tickTime = (float?)item.Attribute(xTickTime) ?? 0,
                    PointId = (int?)item.Attribute(xPointId) ?? 0,
                    viewIndex = (int?)item.Attribute(xIndex) ?? 0
                };
                // The name is read only for decors without a positive point id. This mirrors
                // ToXml, which writes either the point or the name but never both.
                if (decorSave.PointId <= 0)
                {
                    decorSave.name = (string)item.Attribute(xName);
                }
                decorSave.Layout = layout;
                ret.Add(decorSave);
            }
            return ret;
        }

        public override XElement ToXml(PlayerBuildingDecorLayout value)
        {
            if (value == null)
                return null;

            var xElement = new XElement(XName);

            foreach (var decorSave in value.DecorSaves)
            {
                if (decorSave == null) continue;

                var xDecor = new XElement("Decor");

                // Attributes holding default values are left out. For example, a decor with
                // viewIndex 0, tickTime 0 and PointId 3 saves as a Decor element carrying only
                // point="3", and loading fills the missing values back in as 0.
                if (decorSave.viewIndex != 0)
                {
                    xDecor.Add(new XAttribute(xIndex, decorSave.viewIndex));
                }

                if (decorSave.tickTime > 0)
                {
                    xDecor.Add(new XAttribute(xTickTime, decorSave.tickTime));
                }

                if (decorSave.PointId > 0)
                {
                    xDecor.Add(new XAttribute(xPointId, decorSave.PointId));
                }
                else if (!decorSave.name.IsNullOrEmpty())
                {
                    xDecor.Add(new XAttribute(xName, decorSave.name));
                }

                xElement.Add(xDecor);
            }
            return xElement;
        }
    }
}
