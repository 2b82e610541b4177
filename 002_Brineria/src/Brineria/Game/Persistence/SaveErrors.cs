/*
 * Declares the save error facts and registers them under a scope created from this type, with
 * codes 201 to 207. The first four take a string argument, and the last three take none.
 */
using BRARIMEX;

namespace Brineria.Game.Persistence
{
    public static class SaveErrors
    {
        public static readonly FactScope Scope;
        public static readonly FactArchetype<string> ERR_SAVE_PARSE;
        public static readonly FactArchetype<string> ERR_SAVE_NOT_EXISTS;
        public static readonly FactArchetype<string> ERR_SAVE_READ_EMPTY;
        public static readonly FactArchetype<string> ERR_UNABLE_TO_SAVE;
        public static readonly FactArchetype ERR_SAVE_WRITE_EMPTY;
        public static readonly FactArchetype ERR_SAVE_SERIALIZE_EMPTY;
        public static readonly FactArchetype ERR_SAVE_DESERIALIZE_EMPTY;

        /// <summary>
        /// Static readonly fields can be passed as out arguments only inside the static
        /// constructor, which runs before any field is read, so each archetype is assigned at the
        /// moment its code and message are registered.
        /// </summary>
        static SaveErrors()
        {
            Scope = typeof(SaveErrors);
            Scope.Archetype<string>(201, out ERR_SAVE_PARSE, "Unable to parse save, probably invalid format!");
            Scope.Archetype<string>(202, out ERR_SAVE_NOT_EXISTS, "Save by requested path does not exists!");
            Scope.Archetype<string>(203, out ERR_SAVE_READ_EMPTY, "Save you are trying to read is empty!");
            Scope.Archetype<string>(204, out ERR_UNABLE_TO_SAVE, "Unable to save user progress!");
            Scope.Archetype(205, out ERR_SAVE_WRITE_EMPTY, "Save you're trying to write is empty!");
            Scope.Archetype(206, out ERR_SAVE_SERIALIZE_EMPTY, "Save you're trying to serialize is empty!");
            Scope.Archetype(207, out ERR_SAVE_DESERIALIZE_EMPTY, "Save you're trying to deserialize is empty!");
        }
    }
}
