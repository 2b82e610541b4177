using System.Collections.Generic;

using BRARIMEX;

namespace Brineria
{
    /// <summary>
    /// The list of library errors.
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// Argument is null!
        /// </summary>
        public static readonly int ARGUMENT_NULL = -11;

        /// <summary>
        /// Argument 2 is null!
        /// </summary>
        public static readonly int ARGUMENT_NULL_2 = -12;

        /// <summary>
        /// Argument 3 is null!
        /// </summary>
        public static readonly int ARGUMENT_NULL_3 = -13;


        /// <summary>
        /// Static fields initialise in textual order, so the codes must stay declared above this
        /// table; otherwise all three would read 0 and the duplicate keys would throw.
        /// </summary>
        private static readonly Dictionary<int, string> errors = new Dictionary<int, string>(Int32Comparer.Default)
        {
            {ARGUMENT_NULL, "Function parameter is null!"},
            {ARGUMENT_NULL_2, "Function parameter #2 is null!"},
            {ARGUMENT_NULL_3, "Function parameter #3 is null!"},
        };


        public static string GetErrorText(int error)
        {
            string text;
            // Unknown codes get a generated text, e.g. -100 gives "unknown error: -100".
            return errors.TryGetValue(error, out text) ? text : "unknown error: " + error;
        }
    }
}
