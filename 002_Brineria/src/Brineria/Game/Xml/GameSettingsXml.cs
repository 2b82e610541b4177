using Brineria.Game;
using Brineria.ResourceSystem;
using Brineria.Xml;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml
{
    /// <summary>A xml converter for <see cref="GameSettingsEntity"/>.</summary>
    public class GameSettingsXml : XConverter<GameSettingsEntity>
    {
        #region Public Static Variables

        /// <summary>The separator used between constant => value items.</summary>
        public static readonly char EntryDelimiter = ',';

        /// <summary>An array containing the separator used between a constant and its value.</summary>
        public static readonly char[] ValueDelimiter = {'='};

        /// <summary>The &apos;val&apos; attribute in the element.</summary>
        public static readonly string Value = "val";

        #endregion

        #region Protected Static Variables

        /// <summary>The shared instance.</summary>
        protected static GameSettingsXml defaultConverter;

        #endregion
        #region Public Static Properties

        /// <summary>Gets the default converter.</summary>
        /// <value>A valid converter.</value>
        public static GameSettingsXml Default
        {
            get
            {
                // Lazily created on first use; the check is not synchronized.
                return defaultConverter ?? (defaultConverter = new GameSettingsXml());
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>Initializes a new instance of the <see cref="GameSettingsXml"/> class.</summary>
        public GameSettingsXml() : this("px")
        {
        }

        #endregion

        #region Protected Constructors

        /// <summary>Initializes a new instance of the <see cref="GameSettingsXml"/> class.</summary>
        /// <param name="name">The name of the root element.</param>
        public GameSettingsXml(string name) : base(name)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>Converts the specified element to the corresponding entity.</summary>
        /// <param name="xml">The element.</param>
        /// <returns>A valid entity parsed from the specified element.</returns>
        public override GameSettingsEntity ToObject(XElement xml)
        {
            GameSettingsEntity result = new GameSettingsEntity();

            // validate value
            XAttribute xAttr = xml.Attribute(Value);

            // A missing or empty 'val' attribute yields an empty settings entity rather than null.
            if (xAttr == null || string.IsNullOrEmpty(xAttr.Value))
            {
                return result;
            }

            // parse and create game settings constants
            string[] entries = xAttr.Value.Split(EntryDelimiter);

            // Each entry is split at its first '=' only, so a value may itself contain '='; an
            // entry with no '=' yields a single token and line[1] throws.
            for (int i = 0, n = entries.Length; i < n; ++i)
            {
                string[] line = entries[i].Split(ValueDelimiter, 2);
                // A repeated key overwrites the earlier value, so the last occurrence in the
                // attribute wins.
                result[line[0]] = GameSettingsEntity.Values.GetObject(line[0], line[1]);
            }

            return result;
        }

        /// <summary>Converts the specified entity to the corresponding element.</summary>
        /// <param name="value">The entity.</param>
        /// <returns>An element parsed from the specified entity.</returns>
        public override XElement ToXml(GameSettingsEntity value)
        {
            StringBuilder xStr = new StringBuilder();

            IEnumerator<KeyValuePair<string, object>> it = value.GetEnumerator();

            // An empty entity produces no element at all, so callers must handle a null result.
            if (!it.MoveNext())
            {
                return null;
            }

            // The delimiter is appended only after a further MoveNext succeeds, so there is no
            // trailing ','; for example a=1,b=2.
            for (; ; )
            {
                xStr
                .Append(it.Current.Key)
                .Append(ValueDelimiter)
                .Append(it.Current.Value);

                if (!it.MoveNext())
                {
                    break;
                }

                xStr.Append(EntryDelimiter);
            }

            return new XElement
            (
                XName,
                new XAttribute
                (
                    Value,
                    xStr.ToString()
                )
            );
        }
        #endregion
    }
}
