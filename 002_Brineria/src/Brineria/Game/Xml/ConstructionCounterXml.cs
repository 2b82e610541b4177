/*
 * Turns a building's construction counter map into a single XML child element and back. ToXml
 * writes each entry as key and count joined by the inner delimiter, and joins the entries with the
 * outer delimiter. A map of wall→3 and door→2 is therefore saved as one "counter" element with
 * text like "wall-3;door-2", and ToObject splits that text in the same two stages to refill the
 * map. Writing uses the string delimiter pair and reading uses the char pair, so the two pairs
 * must be kept equal or newly saved data will not read back.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.Game.Xml 
{
    /// <summary>
    /// Converter for construction counters to and from XML
    /// </summary>
    public class ConstructionCounterXml : XConverter<ConstructionCounter>
    {
        protected static ConstructionCounterXml mono;
        
        public XName xCounter = "counter";

        /// <summary>
        /// Used only by ToXml, while ToObject splits on the char fields below. Changing one of
        /// these without its char twin breaks reading of newly saved counters.
        /// </summary>
        public string innerJoinerDelimiterString = "-";
        public string outerJoinerDelimiterString = ";";
        
        public char innerJoinerDelimiterChar = '-';
        public char outerJoinerDelimiterChar = ';';
        
        #region CTOR
        public ConstructionCounterXml(XName name) : base(name)
        {
        }
        public ConstructionCounterXml() : this("counter") {}
        public static ConstructionCounterXml Default { get { return mono ?? (mono = new ConstructionCounterXml()); } }
        #endregion


        #region OVERRIDES
        public override ConstructionCounter ToObject(XElement xml)
        {
            var counter = new ConstructionCounter();
            string countersString = (string)xml.Element(xCounter);
            DynamicArray<string> breakdown1 = DynamicArray<string>.Lazy.Get();
            // Pooled arrays taken with Lazy.Get are handed back with Lazy.Return. Each Get in this
            // method is paired with a Return, including the inner one on every pass of the loop.
            XmlFormat.Split(countersString, outerJoinerDelimiterChar, breakdown1);

            // Breaks it into key and value - then adds them to the map
            for (int i = 0; i < breakdown1.Count; i++)
            {
                DynamicArray<string> breakdown2 = DynamicArray<string>.Lazy.Get();
                XmlFormat.Split(breakdown1[i], innerJoinerDelimiterChar, breakdown2);

                // An entry with fewer than two parts, or whose second part is not an integer, is
                // skipped without error. Only the first part becomes the key, with a null
                // secondary ID, so text written for a key with an object ID, such as "build.7",
                // comes back as the single action ID "build.7".
                if (breakdown2.Count >= 2 )
                {
                    int intVal;
                    if ( int.TryParse(breakdown2[1], out intVal) ) {
                        counter.values[new ConstructionCounter.Key(breakdown2[0], null)] = intVal;
                    }
                }
                DynamicArray<string>.Lazy.Return(breakdown2);
            }
            DynamicArray<string>.Lazy.Return(breakdown1);
            return counter;
        }

        public override XElement ToXml(ConstructionCounter value)
        {
            // Returns null for a null or empty map, and again below if joining produced no text.
            // The caller can pass the result straight to XElement.Add, which ignores null.
            if (value.values.IsNullOrEmpty()) return null;

            XmlFormat.Joiner outerJoiner = new XmlFormat.Joiner(outerJoinerDelimiterString);
            XmlFormat.Joiner innerJoiner = new XmlFormat.Joiner(innerJoinerDelimiterString);
                      

            foreach (var kvp in value.values)
            {
                innerJoiner.Write(XmlRepresentation(kvp.Key));
                innerJoiner.Write(kvp.Value.ToString());

                // Flushing the inner joiner after each pair hands one key-and-count text to the
                // outer joiner as a single item.
                outerJoiner.Write(innerJoiner.Flush());
            }

            var outStr = outerJoiner.Flush();
            if (!BRARIMEX.TextUtils.IsNullOrEmpty(outStr)) return new XElement(xCounter, outStr);
            return null;
        }

        protected string XmlRepresentation(ConstructionCounter.Key key)
        {
            if (key.NoSecondaryKey)
            {
                return key.actionID;
            }
            else
            {
                return key.actionID + "." + key.objectID;
            }
        }
        #endregion
    }
}
