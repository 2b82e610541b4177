/*
 * Expands "{name}" placeholders in text with values looked up in a read-only pack. It can either
 * scan the string on each call or use a FormatEntry array built once by Parse. Both paths find a
 * '{' and then the next '}', copy the literal text between placeholders, and write the found value
 * through PackValue.WriteTo. When the pack lacks the key, they write "{name}" back instead. A '{'
 * with no '}' after it ends the scan, and the rest is copied as plain text.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace BRARIMEX
{
    public static class PackFormat
    {
        //------------------------------------------
        /// <summary>
        /// Format parameterized string with pack object
        /// </summary>
        //------------------------------------------
        public static string Format( this string format, IPackReadOnly tokens )
        {
            int i = format.IndexOf( '{' );
            if ( i < 0 )
            {
                //NOTE: Not need to memory allocation!
                return format;
            }

            using ( var writer = MemoryWriter.Get() )
            {
                // The text must be taken with AsText before the using block disposes the writer.
                Format( format, tokens, writer );
                return writer.AsText();
            }
        }

        //------------------------------------------
        /// <summary>
        /// Format parameterized string with pack object
        /// </summary>
        //------------------------------------------
        public static string Format( FormatEntry[] format, IPackReadOnly tokens )
        {
            using ( var writer = MemoryWriter.Get() )
            {
                Format( format, tokens, writer );
                return writer.AsText();
            }
        }

        //------------------------------------------
        /// <summary>
        /// Format parameterized string with pack object
        /// </summary>
        //------------------------------------------
        public static void Format( FormatEntry[] format, IPackReadOnly tokens, ITextWriter writer )
        {
            // A null array counts as empty, so the null that Parse returns for an empty string
            // formats to nothing.
            for ( int i = 0, n = (format != null ? format.Length : 0); i < n; ++i )
            {
                var entry = format[i];

                switch ( entry.type )
                {
                    case FormatEntryType.Empty:
                        break;
                    
                    case FormatEntryType.Text:
                        writer.Write( entry.value );
                        break;
                    
                    case FormatEntryType.Parameter:
                        // The hash stored in the entry is reused rather than recomputed from the
                        // name.
                        var key = new PackKey( entry.value, entry.key );
                        
                        PackValue value;
                        if ( PackUtils.Get( tokens, key, out value ) )
                        {
                            value.WriteTo( writer );
                        }
                        else
                        {
                            // A missing parameter is written back in braces, so unresolved
                            // placeholders stay visible in the output.
                            writer.Write( '{' );
                            writer.Write( entry.value );
                            writer.Write( '}' );
                        }
                        break;
                    
                    default:
                        // Any entry type other than the three handled here throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        //------------------------------------------
        /// <summary>
        /// Format parameterized string with pack object
        /// </summary>
        //------------------------------------------
        public static void Format( string format, IPackReadOnly tokens, ITextWriter writer )
        {
            int at = 0;
            int n = format.Length;
            while ( at < n )
            {
                // Searches for the next '{' from the current position; when none is left, the loop
                // ends and the tail is copied after it.
                int i = format.IndexOf( '{', at, n-at );
                if ( i < 0 )
                    break;

                // The closing brace is the first '}' after the opening one, so braces do not nest:
                // "{a{b}" reads the key "a{b".
                int j = format.IndexOf( '}', i+1, n-(i+1) );
                if ( j < 0 )
                    break;

                if ( i - at > 0 )
                {
                    writer.Write( format, at, i-at );
                }

                // The text between the braces becomes the key and is hashed by the PackKey string
                // constructor; "{}" gives an empty name. Example: "Hi {who}!" with who set to Bob
                // writes "Hi ", then Bob, then "!" after the loop.
                var key = new PackKey( format.Substring( i+1, j-i-1 ) );
                
                PackValue value;
                if ( PackUtils.Get( tokens, key, out value ) )
                {
                    value.WriteTo( writer );
                }
                else
                {
                    writer.Write( '{' );
                    writer.Write( key.name );
                    writer.Write( '}' );
                }

                // Scanning resumes just past the '}'.
                at = j + 1;
            }

            // Copies the text after the last placeholder, or everything from an unmatched '{'
            // onward.
            if ( at < n )
            {
                writer.Write( format, at, n - at );
            }
        }

        //------------------------------------------
        /// <summary>
        /// Parse string into format array
        /// </summary>
        //------------------------------------------
        public static void Parse( string format, IList<FormatEntry> buffer )
        {
            // Uses the same scan as the string Format but appends entries to buffer instead of
            // writing; the buffer is not cleared first.
            int at = 0;
            int n = format.Length;
            while ( at < n )
            {
                int i = format.IndexOf( '{', at, n-at );
                if ( i < 0 )
                    break;

                int j = format.IndexOf( '}', i+1, n-(i+1) );
                if ( j < 0 )
                    break;

                if ( i - at > 0 )
                {
                    buffer.Add( FormatEntry.Text( format.Substring( at, i-at ) ) );
                }
                
                // An empty "{}" adds default(FormatEntry), because Parameter rejects empty names.
                buffer.Add( FormatEntry.Parameter( format.Substring( i+1, j-i-1 ) ) );

                at = j + 1;
            }

            if ( at < n )
            {
                buffer.Add( FormatEntry.Text( format.Substring( at, n - at ) ) );
            }
        }
        
        //------------------------------------------
        /// <summary>
        /// Parse string into format array
        /// </summary>
        //------------------------------------------
        public static FormatEntry[] Parse( string format )
        {
            // Collects entries into a pooled dynamic array and copies them out, returning null
            // when the format produced no entries, as an empty string does.
            using ( var buffer = Collections.DynamicArray<FormatEntry>.Get() )
            {
                Parse( format, buffer );
                return buffer.size > 0 ? buffer.ToArray() : null;
            }
        }
    }
}
