namespace Brineria
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A default cache when you never manage your setting instance application scale.
	/// </summary>
	public class PlayerPrefCache
	{
		/// <summary>
		/// Registry of <see cref="PlayerPref{T}"/>(s).
		/// </summary>
		protected readonly Dictionary<string, object> cache;
		/// <summary>Initializes a new instance of the <see cref="PlayerPrefCache"/> class.</summary>
		public PlayerPrefCache()
		{
			// Keys are case-insensitive here, so "Volume" and "volume" share one instance even
			// though PlayerPrefs keys are case-sensitive.
			this.cache = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		}
		/// <summary>
		/// A default instance for default usage when your never manage anything life circle in DI structure.
		/// </summary>
		public static readonly PlayerPrefCache Default = new PlayerPrefCache();
		/// <summary>
		/// Check return true when found a <see cref="object"/> instance is found in cache indexing by specific <paramref name="key"/>.
		/// If <see cref="object"/> instance type is not match to specific <paramref name="systemType"/>, an exception throw.
		/// </summary>
		/// <param name="key">Index to the cached <see cref="object"/>.</param>
		/// <param name="systemType">Type of instance you intended access.</param>
		/// <param name="instance">Reference to the cached <see cref="object"/> (except for cache miss).</param>
		/// <returns>True when get cache hit, otherwise, cache miss.
		/// Throw an exception when cache hit but type mismatched.</returns>
		public bool GetOfType(string key, Type systemType, out object instance)
		{
			if (!this.cache.TryGetValue(key, out instance))
			{
				return false;
			}
			// A subclass instance also matches, so a PlayerPrefList stored under a key is returned
			// when PlayerPref<IList<T>> is requested.
			if (systemType.IsInstanceOfType(instance))
			{
				return true;
			}
			throw new InvalidOperationException(string.Format(
				"Preference with key '{0}' already occupied by instance of '{1}' type that is not capable with type {2}",
				key, instance.GetType(), systemType));
		}
		/// <summary>
		/// Specific an instance to a specific key. Next time you access this key, you get the instance,
		/// <see cref="GetOfType"/> throw exception if type does not match.
		/// </summary>
		/// <param name="key">Index to the cached <see cref="object"/>.</param>
		/// <param name="instance">Cached <see cref="object"/> you intended.</param>
		public void Occupy(string key, object instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}
			// Occupy replaces any existing entry for the key without a type check.
			this.cache[key] = instance;
		}
	}
}
