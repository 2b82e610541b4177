/*
 * Wraps an ITextWriter so that each line starts with the tab string repeated Indent times, while
 * every value write is passed straight through to the inner writer. Indentation is lazy: a line
 * break only sets a flag, and the tabs are written just before the next write, so the indent in
 * force at that moment is the one used. A static stack pools writers handed out by Get, and
 * Dispose puts them back. Extension methods add convenience overloads that write a value and then
 * a line break, plus a label formatter that splits on capitals.
 */
using System;
using System.Collections;

namespace BRARIMEX.IO {
    public class IndentedWriter : IIndentedWriter, IDisposable {
        /// <summary>
        /// Number of tab strings written at the start of each line; the Indent setter clamps
        /// negative values to zero.
        /// </summary>
        protected int indent;
        /// <summary>
        /// True after a line break until the next write emits the pending tabs. It starts false, so
        /// the very first line is never indented.
        /// </summary>
        protected bool isNewline;
        protected string tabString;
        protected ITextWriter inner;

        public IndentedWriter(ITextWriter inner) {
            this.inner = inner;
            ToDefaults();
        }

        /// <summary>
        /// Shared pool of disposed IndentedWriterOfCache instances, reused last-in first-out by
        /// Get.
        /// </summary>
        private static readonly Stack cache = new Stack();

        /// <summary>
        /// Pops a pooled writer or makes a new one. With no inner writer given, it takes a
        /// MemoryWriter from Get and marks it as owned, so disposing this writer also disposes that
        /// MemoryWriter; a caller-supplied writer is never disposed here.
        /// </summary>
        public static IndentedWriter Get(ITextWriter inner = null) {
            IndentedWriterOfCache writer;
            if (cache.Count < 1) {
                writer = new IndentedWriterOfCache(null);
            } else {
                writer = cache.Pop() as IndentedWriterOfCache;
            }
            // Cleared so that the next Dispose pushes this instance back onto the pool.
            writer.inCache = false;
            writer.inner = inner == null ? MemoryWriter.Get() : inner;
            writer.canDisposeProxy = (inner == null);
            return writer;
        }

        private sealed class IndentedWriterOfCache : IndentedWriter {
            public bool canDisposeProxy;
            /// <summary>
            /// Guards against pushing the same instance onto the pool twice when Dispose is called
            /// more than once.
            /// </summary>
            public bool inCache;

            public IndentedWriterOfCache(ITextWriter inner) : base(inner) {
            }

            public override void Dispose() {
                // The owned inner writer is disposed before base.Dispose drops the reference to
                // it.
                if (inner != null && canDisposeProxy && inner is IDisposable) {
                    ((IDisposable)inner).Dispose();
                }
                base.Dispose();
                if (inCache) {
                    return;
                }
                inCache = true;
                cache.Push(this);
            }
        }

        public int Indent {
            get { return indent; }
            set { indent = value > 0 ? value : 0; }
        }

        public string Tab {
            get { return tabString; }
            set { tabString = value; }
        }

        public string NewLine {
            get { return inner.NewLine; }
            set { inner.NewLine = value; }
        }

        /// <summary>
        /// Each Write returns only the inner writer's count for the value; characters written by
        /// OutputTabs are not included.
        /// </summary>
        public int Write(bool value) {
            OutputTabs();
            return inner.Write(value); }

        public int Write(char value) {
            OutputTabs();
            return inner.Write(value); }

        public int Write(char value, int count) {
            OutputTabs();
            return inner.Write(value, count);
        }

        public int Write(int value) {
            OutputTabs();
            return inner.Write(value);
        }
        
        public int Write(int value, string format) {
            OutputTabs();
            return inner.Write(value, format);
        }

        public int Write(uint value) {
            OutputTabs();
            return inner.Write(value);
        }

        public int Write(long value) {
            OutputTabs();
            return inner.Write(value);
        }
        
        public int Write(long value, string format) {
            OutputTabs();
            return inner.Write(value, format);
        }

        public int Write(double value) {
            OutputTabs();
            return inner.Write(value);
        }

        public int Write(double value, string format) {
            OutputTabs();
            return inner.Write(value, format);
        }

        public int Write(ulong value) {
            OutputTabs();
            return inner.Write(value);
        }

        public int Write(object value) {
            OutputTabs();
            return inner.Write(value);
        }
        
        public int Write(string value) {
            OutputTabs();
            return inner.Write(value);
        }

        public int Write(string value, int offset) {
            OutputTabs();
            return inner.Write(value, offset);
        }

        public int Write(string value, int offset, int count) {
            OutputTabs();
            return inner.Write(value, offset, count);
        }

        public int Write(char[] array, int offset, int count) {
            OutputTabs();
            return inner.Write(array, offset, count);
        }

        /// <summary>
        /// Tabs go out first, so a WriteLine straight after another line break writes a line made
        /// of tabs only; WriteLineNoTabs writes the break without them.
        /// </summary>
        public int WriteLine() {
            OutputTabs();
            isNewline = true;
            return inner.WriteLine();
        }

        public int WriteLineNoTabs() {
            isNewline = true;
            return inner.WriteLine();
        }

        public void ToLowerCase() {
            if (inner != null) {
                inner.ToLowerCase();
            }
        }

        public string AsText() {
            return (inner != null) ? inner.AsText() : null;
        }

        /// <summary>
        /// Resets the indent and the pending-newline flag and empties the inner writer, but keeps
        /// the same inner writer and tab string.
        /// </summary>
        public void Clear() {
            indent = 0;
            isNewline = false;
            inner.Clear();
        }

        /// <summary>
        /// Resets state and restores the four-space tab, then drops the inner reference without
        /// disposing it, so Write calls fail until a new inner writer is set.
        /// </summary>
        public virtual void Dispose() {
            indent = 0;
            isNewline = false;
            ToDefaults();
            inner = default(ITextWriter);
        }

        public override string ToString() {
            return (inner != null) ? inner.AsText() : string.Empty;
        }

        protected void ToDefaults() {
            tabString = "    ";
        }

        /// <summary>
        /// Emits nothing when no line break is pending or the tab string is null or empty. Example:
        /// with indent 2 and the default tab, eight spaces are written and the returned count is
        /// whatever the inner writer reports for the two writes.
        /// </summary>
        protected int OutputTabs() {
            int count = 0;
            if (isNewline && !string.IsNullOrEmpty(tabString)) {
                for (int i = 0; i < indent; i++) {
                    count += inner.Write(tabString);
                }
            }
            // Cleared even when no tabs were written, so later writes on the same line add no more
            // indentation.
            isNewline = false;
            return count;
        }
    }
}

namespace BRARIMEX.IO {
    public static class TextWriterExtensions {
        public static void WriteLine(this ITextWriter writer, string value) {
            writer.Write(value);
            writer.WriteLine();
        }

        public static void WriteLine(this ITextWriter writer, bool value) {
            writer.Write(value);
            writer.WriteLine();
        }

        public static void WriteLine(this ITextWriter writer, float value) {
            writer.Write(value);
            writer.WriteLine();
        }

        public static void WriteLine(this ITextWriter writer, int value) {
            writer.Write(value);
            writer.WriteLine();
        }

        /// <summary>
        /// A null format falls back to the plain int overload instead of passing null to the
        /// formatting overload.
        /// </summary>
        public static void WriteLine(this ITextWriter writer, int value, string format) {
            if (format != null) {
                writer.Write(value, format);
            } else {
                writer.Write(value);
            }
            writer.WriteLine();
        }

        public static void WriteLine(this ITextWriter writer, string prefix, string value) {
            writer.Write(prefix);
            writer.Write(value);
            writer.WriteLine();
        }

        public static void WriteLine(this ITextWriter writer, string prefix, bool value) {
            writer.Write(prefix);
            writer.Write(value);
            writer.WriteLine();
        }

        public static void WriteLine(this ITextWriter writer, string prefix, float value) {
            writer.Write(prefix);
            writer.Write(value);
            writer.WriteLine();
        }

        public static void WriteLine(this ITextWriter writer, string prefix, double value) {
            writer.Write(prefix);
            writer.Write(value);
            writer.WriteLine();
        }

        public static void WriteLine(this ITextWriter writer, string prefix, int value) {
            writer.Write(prefix);
            writer.Write(value);
            writer.WriteLine();
        }

        public static void WriteLine(this ITextWriter writer, string prefix, int value, string format) {
            writer.Write(prefix);
            if (format != null) {
                writer.Write(value, format);
            } else {
                writer.Write(value);
            }
            writer.WriteLine();
        }

        /// <summary>
        /// string.Format does the formatting before anything is written, so a malformed format
        /// throws without partial output.
        /// </summary>
        public static void WriteFormat(this ITextWriter writer, string format, params object[] args) {
            writer.Write(string.Format(format, args));
        }

        public static void WriteFormatLine(this ITextWriter writer, string format, params object[] args) {
            writer.Write(string.Format(format, args));
            writer.WriteLine();
        }

        /// <summary>
        /// Upper-cases the first character, then writes a space before each capital or digit that
        /// follows a character that is neither. For example, "maxValue2" becomes "Max Value 2",
        /// while "HTTPCode" stays unchanged because its capitals are consecutive. Returns the
        /// summed write counts, which is 0 for an empty string.
        /// </summary>
        public static int WritePropertyName(this ITextWriter writer, string property) {
            char ch; 
            bool wasCaps = false;
            int c = 0;
            int count = 0;
            int length = property.Length;
            for (; c < 1 && c < length; c++) {
                ch = property[c];
                // wasCaps is taken from the original first character, so a lower-case start
                // followed by a capital still gets a space, as in "aB" becoming "A B".
                wasCaps = char.IsUpper(ch) || char.IsDigit(ch);
                count += writer.Write(char.ToUpper(ch));
            }
            for (; c < length; c++) {
                ch = property[c];
                bool isCaps = char.IsUpper(ch) || char.IsDigit(ch);
                if (!wasCaps && isCaps) {
                    count += writer.Write(' ');
                }
                wasCaps = isCaps;
                count += writer.Write(ch);
            }
            return count;
        }
    }
}
