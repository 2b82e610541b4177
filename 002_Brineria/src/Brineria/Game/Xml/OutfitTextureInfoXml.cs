/*
 * Converts per-outfit texture settings to and from an element named "Texture" by default. The
 * settings are a texture ID, a texture type, a color mode, a hex color, and two space-separated
 * tag lists: only_attrib fills always and not_attrib fills never. Colors are written as six
 * lowercase hex digits for red, green and blue, while reading also accepts an optional two-digit
 * alpha.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Brineria.Game.AI;
using Brineria.Xml;
using UnityEngine;

namespace Brineria.Game.Xml
{
    public class OutfitTextureInfoXml : XConverter<OutfitTextureInfo>
    {
        public static string XID = "textureID";
        public static string XTextureType = "textureType";
        public static string XColorType = "color_type";
        public static string XColor = "color";
        public static string XOnlyAttrib = "only_attrib";
        public static string XNotAttrib = "not_attrib";

        public static char AttributeDelimiter = ' ';

        public OutfitTextureInfoXml(XName name) : base(name)
        {
        }

        public OutfitTextureInfoXml() : this("Texture")
        {
        }

        public override OutfitTextureInfo ToObject(XElement xml)
        {
            var textureInfo = new OutfitTextureInfo();
            textureInfo.textureID = (int?)xml.Attribute(XID) ?? -1;
            textureInfo.textureType = (OutfitTextureType)((int?)xml.Attribute(XTextureType) ?? 0);
            textureInfo.colorType = (TextureColorMode)((int?)xml.Attribute(XColorType) ?? 0);
            string hex = (string)xml.Attribute(XColor);
            textureInfo.color = HexToColor(hex);
            string limitStr = (string)xml.Attribute(XOnlyAttrib);
            textureInfo.always = ObjectWithTags.Parse(limitStr, AttributeDelimiter);
            string neverStr = (string)xml.Attribute(XNotAttrib);
            textureInfo.never = ObjectWithTags.Parse(neverStr, AttributeDelimiter);

            return textureInfo;
        }

        public override XElement ToXml(OutfitTextureInfo value)
        {
            var node = new XElement(this.XName,
                new XAttribute(XID, value.textureID),
                new XAttribute(XTextureType, (int)value.textureType),
                new XAttribute(XColorType, (int)value.colorType),
                new XAttribute(XColor, ColorToHex(value.color)),
                new XAttribute(XOnlyAttrib, value.always.Try().ToCSV(AttributeDelimiter) ?? string.Empty),
                new XAttribute(XNotAttrib, value.never.Try().ToCSV(AttributeDelimiter) ?? string.Empty));

            return node;
        }


        /// <summary>
        /// A NumberFormatInfo built with its default constructor is culture-independent, so hex
        /// parsing does not vary with the current culture.
        /// </summary>
        static protected NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
        public static string ColorToHex(Color32 color)
        {
            // Alpha is not written, so any saved color reads back fully opaque. For example, red
            // 255, green 128 and blue 0 becomes "ff8000".
            string hex = color.r.ToString("x2") + color.g.ToString("x2") + color.b.ToString("x2");
            return hex;
        }

        private Color HexToColor(string hex)
        {
            // Any failure, whether a null string, fewer than six characters or a bad hex pair,
            // yields fully transparent black (0,0,0,0) rather than an error.
            if (hex == null || hex.Length < 6) return new Color(0, 0, 0, 0);

            byte value;
            if ( !byte.TryParse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber, numberFormatInfo, out value) ) return new Color(0, 0, 0, 0);
            byte r = value;
            if ( !byte.TryParse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber, numberFormatInfo, out value) ) return new Color(0, 0, 0, 0);
            byte g = value;
            if ( !byte.TryParse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber, numberFormatInfo, out value) ) return new Color(0, 0, 0, 0);
            byte b = value;
            
            byte a = 255;
            // Alpha is read only when at least eight characters are present, so a seventh
            // character alone is ignored and alpha stays 255. If the alpha pair fails to parse,
            // TryParse sets it to 0, so "ff8000zz" gives a transparent color.
            if ( hex.Length > 7 )
            {
                string aString = hex.Substring(6, 2);
                byte.TryParse(aString, System.Globalization.NumberStyles.HexNumber, numberFormatInfo, out a);
            }
            // The Color32 bytes are converted to Unity's 0–1 float Color on return, so 128 becomes
            // about 0.502.
            return new Color32(r, g, b, a);
        }
	}
}
