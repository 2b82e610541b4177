/*
 * Converts a TransformEntity to and from a single XML element. Position, rotation and scale are
 * stored as attributes, each holding three numbers joined by ';'. Reading assigns all three
 * components from their attributes. Writing adds an attribute only for components that have a
 * value, so a partly set entity becomes an element with fewer attributes.
 */
using Brineria.Game.Xml;
using Brineria.Xml;
using System;
using System.Xml.Linq;
using BRARIMEX;
using UnityEngine;

#pragma warning disable 1591 // populated by  LinkerSupportAttribute

namespace Brineria.Game
{
    [LinkerSupport("Entry", LinkerSupportBaseType.Class, typeof(TransformEntityXml))]
    public class TransformEntityXml : XConverter<TransformEntity>
    {
        /// <summary>
        /// Reading and writing both use this separator, so changing it makes XML written with the
        /// old separator unreadable.
        /// </summary>
        public const string separator = ";";

        protected static TransformEntityXml defaultConverter;

        public XName xRotation = "rotation";
        public XName xPosition = "position";
        public XName xScale = "scale";

        public TransformEntityXml() : this("Transform")
        {
        }
        public TransformEntityXml(XName name) : base(name)
        {
        }

        public static TransformEntityXml Default
        {
            // Created on first access and shared by every caller after that, so changing its
            // public XName fields affects every user of Default.
            get { return defaultConverter ?? (defaultConverter = new TransformEntityXml()); }
        }

        public override TransformEntity ToObject(XElement xml)
        {
            var retVal = new TransformEntity();
            ToObject(xml, retVal);
            return retVal;
        }

        /// <summary>
        /// Fills an existing entity in place, so a caller can reuse one instance instead of
        /// allocating a new one as the one-argument overload does.
        /// </summary>
        public void ToObject(XElement xml, TransformEntity retVal)
        {
            retVal.eulerRotation = XmlFormat.ToVector3((string)xml.Attribute(xRotation), separator);
            retVal.position = XmlFormat.ToVector3((string)xml.Attribute(xPosition), separator);
            retVal.scale = XmlFormat.ToVector3((string)xml.Attribute(xScale), separator);
        }

        public override XElement ToXml(TransformEntity value)
        {
            var retVal = new XElement(XName);
            ToXml(value, retVal);            return retVal;
        }

        public void ToXml(TransformEntity value, XElement retVal)
        {
            // Position and scale use the pattern "0.#####", which allows up to five fractional
            // digits. Rotation uses "####0", which has no fractional part.
            if (value.position != null)
            {
                retVal.Add(new XAttribute(xPosition, XmlFormat.ToString3(value.position.Value, separator, "0.#####")));
            }

            if (value.eulerRotation != null)
            {
                retVal.Add(new XAttribute(xRotation, XmlFormat.ToString3(value.eulerRotation.Value, separator, "####0")));
            }

            if (value.scale != null)
            {
                retVal.Add(new XAttribute(xScale, XmlFormat.ToString3(value.scale.Value, separator, "0.#####")));
            }
        }
    }
}
