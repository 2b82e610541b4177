/*
 * Adds lookups to integer- and string-keyed repositories that turn any exception from the
 * repository indexer into a fallback value instead of letting it propagate.
 */
using BRARIMEX.Data;

namespace Brineria.Game
{
    public static class DataRepositoryExtensions
    {
        public static T GetByID<T>(this IKeyRepository<int, T> repository, int identity)
        {
            // The bare catch swallows every exception, so a missing key and any other indexer
            // failure both yield default(T), which is null for reference types.
            try { return repository[identity]; } catch { return default(T); }
        }

        public static T GetByID<T>(this IKeyRepository<int, T> repository, int identity, T defaultValue)
        {
            try { return repository[identity]; } catch { return defaultValue; }
        }

        public static bool Exists<T>(this IKeyRepository<int, T> repository, int identity)
        where T : class
        {
            // Uses the overload without a fallback, so an entry stored as null reads the same as a
            // missing one.
            return repository.GetByID(identity) != null;
        }

        public static T GetByName<T>(this IKeyRepository<string, T> repository, string name)
        where T : IHaveName
        {
            try { return repository[name]; } catch { return default(T); }
        }

        public static T GetByName<T>(this IKeyRepository<string, T> repository, string name, T defaultValue)
        where T : IHaveName
        {
            try { return repository[name]; } catch { return defaultValue; }
        }
    }
}
