using System;


namespace Brineria.MVCS
{
    public struct SignalOptions
    {
        /// <summary>
        /// The number of times after which to automatically remove this 
        /// listener.<para/>By default> = 0 = dispatch forever.
        /// <para/>> 0 = dispatch that many times before removing.
        /// </summary>
        public int times;

        /// <summary>
        /// error = true makes any use of this field a compile error, not just a warning.
        /// </summary>
        [Obsolete("not implemented yet", true)]
        public int priority;
    }
}
