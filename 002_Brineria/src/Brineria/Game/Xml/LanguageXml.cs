using System;
using System.Text;
using System.Web;
using Brineria.Xml;
using UnityEngine;

using XElement = System.Xml.Linq.XElement;
using XName = System.Xml.Linq.XName;

namespace Brineria.Game.Xml
{
    [Serializable]
    public class LanguageXml : XStructure
    {
        public LanguageXml()
            : this("ts")
        {
        }

        public LanguageXml(XName rootName)
            : base(rootName)
        {
        }

        private static readonly string NewLine = new string(new char[] { '\n' });

        public Language GetLanguage()
        {
            Language lang = new Language();
            XElement root = document.Root;
            if (root == null)
                return lang;

            // Temporary buffer to replace \\n to \n in the existing translation file
            StringBuilder decodeBuffer = new StringBuilder(100);

            // Load meta tag of language
            XElement meta = root.Element("tl");
            if (meta != null)
            {
                lang.Code = (string)meta.Attribute("i");
            }

            // The extra length for guid prefix...
            int prefixLength = lang.Code == null ? 0 : lang.Code.Length + 1;

            foreach (XElement translation in root.Elements("t"))
            {
                string guid = (string)translation.Attribute("i");
                if (guid == null)
                    continue;

                // Placeholders are converted before HTML decoding, so a "%s" that appears only
                // after decoding stays literal.
                lang[guid.Substring(prefixLength)] = HttpUtility.HtmlDecode(ConvertFormat(translation.Value, decodeBuffer));
            }
            return lang;
        }

        /// <summary>
        /// Convert the translation format:
        /// <PRE>
        ///    To .NET: IN => OUT
        ///    %s => {0}
        ///    %s => {1}
        ///    \\n => '\n'
        /// </PRE>
        /// </summary>
        protected static string ConvertFormat(string format, StringBuilder buffer)
        {
            // The buffer is shared across entries and must be emptied on each call.
            buffer.Length = 0;
            buffer.EnsureCapacity(format.Length);

            bool append = true;

            // number of %s
            int count = 0;
            int i = 0;
            int n = format.Length; // ...Last character never indicates a escape

            for (; i < n; i++)
            {
                // A '%' not followed by 's', or a trailing '%', is copied unchanged. Each "%s"
                // takes the next index, so "%s of %s" becomes "{0} of {1}".
                if (format[i] == '%' && i + 1 < n)
                {
                    if (format[i + 1] == 's')
                    {
                        append = false;
                        buffer.Append("{" + (count++) + "}");
                        i++;
                    }
                }
                else if (format[i] == '\\' && i + 1 < n)
                {
                    // Escaping
                    char special = format[i + 1];
                    switch (special)
                    {
                        // For "\'", i steps onto the quote and only the quote is written, so "\'"
                        // becomes "'".
                        case '\'':
                            // Skip '\'' because . net does not parse
                            i++;
                            append = false;
                            buffer.Append(special);
                            break;

                        case '\\':

                            // Intentional...
                            break;
                    }
                }

                if (append)
                {
                    buffer.Append(format[i]);
                }
                append = true;
            }

            // NGUI uses '\n' as newline character.
            // The translation file == "\\n" because it was easier to parse while reading file...
            buffer.Replace("\\n", NewLine);

            return buffer.ToString();
        }
    }
}
