/*
 * Holds the parts of one path segment between separators. A single part is stored directly and
 * several are stored as an array in oneOrMany, with size giving the count. WriteVirtualPath fills
 * a VirtualPathBuffer from the parts in order, GetParameters collects the parameter parts, and
 * StringifyTo writes the segment back as template text.
 */
using System;
using System.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing.Template
{
    public class TemplateSegment
    {
        public readonly int size;
        /// <summary>
        /// Holds either a TemplatePart or a TemplatePart array; readers test which one before
        /// casting.
        /// </summary>
        protected readonly object oneOrMany;

        public TemplateSegment(TemplatePart one) { oneOrMany = one; size = (one == null) ? 0 : 1; }
        public TemplateSegment(TemplatePart[] many) { oneOrMany = many;
         size = (many == null) ? 0 : many.Length; }

        public bool IsSimple
        {
            get { return size <= 1; }
        }

        public TemplatePart this[int index]
        {
            get
            {
                if (index < 0 || index >= size) { throw new ArgumentOutOfRangeException("index"); }

                // A one-element array also has size 1, so the single case falls back to indexing
                // the array.
                if (size <= 1) { return ((oneOrMany as TemplatePart) ?? ((TemplatePart[])oneOrMany)[index]); }

                return ((TemplatePart[])oneOrMany)[index];
            }
        }

        /// <summary>
        /// Writes each part in order. A literal is written as its text; a parameter is taken from
        /// the route's data tokens first, then its values, then the part's default. If none has a
        /// value, it logs an error and returns false, and earlier parts of this segment stay
        /// written. Parts that are neither, such as CATCH_ALL, write nothing. Example:
        /// "{name}.{ext}" with name "a" and ext "b" writes "a", "." and "b".
        /// </summary>
        public bool WriteVirtualPath(VirtualPathBuffer buffer)
        {
            PackValue value;
            IRouteData data = buffer.Data;

            IRouteValues values = data.Values;
            IRouteValues tokens = data.DataTokens;

            for (int i = 0; i < size; i++)
            {
                TemplatePart part = this[i];

                if (part.IsLiteral) { value = new PackValue(part.nameOrText.value); }
                else
                if (part.IsParameter)
                {
                    if (!tokens.Get(part.nameOrText, out value)
                     && !values.Get(part.nameOrText, out value))
                    {
                        value = part.defaultValue;

                        if (value.IsEmpty)
                        {
                            UnityEngine.Debug.LogError("Template part does not contain value! " + part);
                            return false;   
                        }
                    }
                }
                else { continue; }

                buffer.Write(value);
            }

            return true;
        }

        public void GetParameters(IList buffer)
        {
            switch (size)
            {
                case 0 : { return; }
                case 1 :
                {
                    TemplatePart one = oneOrMany as TemplatePart;
                    // A size 1 segment that holds an array leaves the switch and is handled by the
                    // array loop.
                    if (one == null) { break; }
                    if (one.IsParameter) { buffer.Add(one); }
                    return;
                }
            }

            TemplatePart[] parts = (TemplatePart[]) oneOrMany;

            for (int i = 0; i < size; i++)
            {
                TemplatePart part = parts[i];
                if (part.IsParameter) { buffer.Add(parts[i]); }
            }
        }

        public void StringifyTo(BRARIMEX.IO.ITextWriter buffer)
        {
            if (oneOrMany == null) { return; }

            var many = oneOrMany as TemplatePart[];

            if (many != null)
            {
                for (int i = 0, count = many.Length; i < count; i++) { many[i].StringifyTo(buffer); }
                return;
            }

            // A single part is handed to the writer as an object, rather than through its own
            // StringifyTo.
            buffer.Write(oneOrMany);
        }

        public override string ToString()
        {
            using (var scope = BRARIMEX.IO.MemoryWriter.Get())
            {
                StringifyTo(scope);
                return scope.AsText();
            }
        }
    }
}
