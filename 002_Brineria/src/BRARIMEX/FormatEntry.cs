/*
 * A small immutable record for one piece of a parsed format string. It holds either literal text
 * or a named parameter with a precomputed hash, and the factory methods return
 * default(FormatEntry), with a null value and zero key, for null or empty input.
 */
namespace BRARIMEX
{
    public struct FormatEntry
    {
        public readonly FormatEntryType type;
        public readonly string value;
        public readonly int key;
        
        public FormatEntry( FormatEntryType type, string value, int key )
        {
            this.type = type;
            this.value = value;
            this.key = key;
        }

        public static FormatEntry Text( string value )
        {
            if ( string.IsNullOrEmpty( value ) )
                return new FormatEntry();
            
            return new FormatEntry( FormatEntryType.Text, value, 0 );
        }

        public static FormatEntry Parameter( string name )
        {
            if ( string.IsNullOrEmpty( name ) )
                return new FormatEntry();
            
            // The key is string.GetHashCode of the name, and PackFormat.Format passes this number
            // unchanged into a PackKey.
            return new FormatEntry( FormatEntryType.Parameter, name, name.GetHashCode() );
        }
    }
}
