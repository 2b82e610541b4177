/*
 * Describes one piece of a route template segment: either literal text, or a parameter with a
 * name, a default value and constraint strings. The kind is kept as bit flags in a Bit8, set by
 * the Literal and Parameter factories, the two static instances and the IsOptionalSeperator
 * setter. TemplateParser uses that setter on a "." placed before an optional parameter.
 * TemplateSegment reads the flags to decide how each part is written into a path, and StringifyTo
 * writes the part back in template form.
 */
using System.Runtime.CompilerServices;

using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using UnityEngine;

namespace Brineria.MVCS.Routing.Template
{
    public class TemplatePart
    {
        /// <summary>
        /// These are bit positions, not masks; the Is properties shift 1 left by them.
        /// </summary>
        public const int CATCH_ALL_BIT        = 0;
        public const int LITERAL_BIT          = 1;
        public const int PARAMETER_BIT        = 2;
        public const int OPTIONAL_BIT         = 3;
        public const int OPTIONAL_SEPARATOR_BIT = 4;

        public static readonly TemplatePart EmptyParameter = new TemplatePart();
        /// <summary>
        /// Built with no flags. The static constructor then sets only its catch-all bit, so
        /// IsParameter is false for it, and code that filters on parameters, such as
        /// TemplateSegment.GetParameters, skips it.
        /// </summary>
        public static readonly TemplatePart CATCH_ALL = new TemplatePart(0, (RouteKey)"*");

        internal Bit8 type;
        internal readonly RouteKey          nameOrText;
        internal readonly PackValue         defaultValue;
        internal readonly string[]          constraints;

        private TemplatePart() { }

        /// <summary>
        /// Static field initializers run before this body, so both shared instances exist when
        /// their bits are set.
        /// </summary>
        static TemplatePart() { EmptyParameter.type[PARAMETER_BIT] = true; CATCH_ALL.type[CATCH_ALL_BIT] = true; }

        private TemplatePart(byte type, RouteKey text)
        {
            this.type      = (Bit8)type;
            this.nameOrText = text;
        }

        private TemplatePart(byte type, RouteKey text, PackValue value, string[] constraints)
        {
            this.type           = (Bit8)type;
            this.nameOrText      = text;
            this.defaultValue    = value;
            // A null constraint list becomes an empty array for parts built here; literal parts
            // keep a null list, which HasConstraint checks for.
            this.constraints     = constraints ?? Arrays<string>.Empty;
        }

        public static TemplatePart Literal(RouteKey text)
        {
            Bit8 type    = default(Bit8);
            type[LITERAL_BIT] = true;

            return new TemplatePart(type.value, text);
        }

        public static TemplatePart Parameter
        (
            RouteKey name,  bool catchAll, bool optional,
            PackValue defaultValue, string[] constraints
        )
        {
            Bit8 type    = default(Bit8);
            type[PARAMETER_BIT] = true;

            if (catchAll) { type[CATCH_ALL_BIT] = true; }
            if (optional) { type[OPTIONAL_BIT] = true; }

            return new TemplatePart(type.value, name, defaultValue, constraints);
        }

        /// <summary>
        /// Text and Name return the same field.
        /// </summary>
        public RouteKey Text
        {
            get { return nameOrText; }
        }

        public RouteKey Name
        {
            get { return nameOrText; }
        }

        public PackValue DefaultValue
        {
            get { return defaultValue; }
        }

        public bool IsCatchAll
        {
            get { return (type.value & (1 << CATCH_ALL_BIT)) != 0; }
        }

        public bool IsLiteral
        {
            get { return (type.value & (1 << LITERAL_BIT)) != 0; }
        }

        public bool IsParameter
        {
            get { return (type.value & (1 << PARAMETER_BIT)) != 0; }
        }

        public bool IsOptional
        {
            get { return (type.value & (1 << OPTIONAL_BIT)) != 0; }
        }

        public bool IsOptionalSeperator
        {
            get { return (type.value & (1 << OPTIONAL_SEPARATOR_BIT)) != 0; }
            // The one flag with a public setter.
            set { type[OPTIONAL_SEPARATOR_BIT] = value; }
        }

        public bool HasDefaultValue
        {
            get { return !defaultValue.IsEmpty; }
        }

        public bool HasConstraint
        {
            get { return constraints != null && constraints.Length > 0; }
        }

        /// <summary>
        /// Literals are written as their stored text. A parameter is written as '{', then '*' if it
        /// is a catch-all, then the name, then at most one of '?', the comma-joined constraint
        /// strings, or '=' with the default, checked in that order, and finally '}'. CATCH_ALL has
        /// no parameter bit, so it is written as "*".
        /// </summary>
        public void StringifyTo(ITextWriter buffer)
        {
            if (!IsParameter) { buffer.Write(nameOrText.value); return; }

            buffer.Write('{');

            if (IsCatchAll) { buffer.Write('*'); }

            buffer.Write(nameOrText.value);

            if (IsOptional) { buffer.Write('?'); }
            else
            if (HasConstraint)
            {
                var list = constraints;
                if (list != null)
                {
                    for (int i = 0, count = list.Length; i < count; i++)
                    {
                        if (i > 0) { buffer.Write(','); }
                        buffer.Write(list[i]);
                    }
                }
            }
            else
            if (HasDefaultValue) { buffer.Write('='); buffer.Write(defaultValue.ToString()); }

            buffer.Write('}');
        }

        /// <summary>
        /// Renders through a MemoryWriter scope that the using block disposes.
        /// </summary>
        public override string ToString()
        {
            using (var scope = MemoryWriter.Get())
            {
                StringifyTo(scope);
                return scope.AsText();
            }
        }
    }
}
