namespace Brineria.Game
{
    public static class BuidingModuleValueExtensions
    {
        public static BuidingModuleValue SetFlags(this BuidingModuleValue value, BuidingModuleValue flags) => value | flags;
        public static BuidingModuleValue ClearFlags(this BuidingModuleValue value, BuidingModuleValue flags) => value & ~flags;
        /// <summary>
        /// True only when every bit of flags is set.
        /// </summary>
        public static bool HasFlags(this BuidingModuleValue value, BuidingModuleValue flags) => (value & flags) == flags;
    }
}
