namespace Brineria
{
	using System;
	using System.Runtime.InteropServices;
	using UnityEngine;
	using BRARIMEX;
	using BRARIMEX.Serialization;
	using BRARIMEX.Runtime.Serialization;

	/// <summary>
	/// Wrapping the static PlayerPrefs class to allow inject, make mock (@see TestPlayerPref), and process on main.
	/// </summary>
	public class PlayerPref<T> : Brineria.PlayerPref, IPlayerPref<T>
	{
		/// <summary>
		/// Construct a preferences entry.
		/// </summary>
		/// <param name="key">The string key to the player prefs table.</param>
		public PlayerPref(string key)
			:base(key)
		{
			// The pre-cache is queued to the main thread because the constructor may run on any
			// thread and the PlayerPrefs API is used only from main.
			if (this.useCache)
			{
				Process.Main.NextTick(PlayerPref<T>.autoPreCache, this);
			}
		}
		/// <summary>
		/// Cached delegate because lambda function may allocate closure.
		/// </summary>
		private static readonly Action<PlayerPref<T>> defer = PlayerPref<T>.Defer;
		/// <summary>
		/// Cached delegate because lambda function may allocate closure.
		/// </summary>
		private static readonly Action<PlayerPref<T>> autoPreCache = PlayerPref<T>.AutoPreCache;
		/// <summary>
		/// A value stored in underline cache.
		/// </summary>
		private T _cacheValue;
		/// <summary>
		/// A value indicating whether <see cref="_cacheValue"/> be set or not.
		/// </summary>
		private bool _hasCacheValue;
		/// <summary>
		/// A value waiting to commit to main process.
		/// </summary>
		private T _deferValue;
		/// <summary>
		/// A value indicating whether current <see cref="PlayerPref{T}" /> have <see cref="_deferValue"/> waiting for write.
		/// </summary>
		private bool _isDeferred;
		/// <summary>
		/// Guards <see cref="_deferValue"/> and <see cref="_isDeferred"/>, set together from any thread.
		/// </summary>
		private readonly object sync = new object();
		/// <summary>
		/// Provides access to the string configuration value in current platform API.
		/// </summary>
		/// <remarks>
		/// Functions only on the main-thread.
		/// </remarks>
		public T Value
		{
			get { return this.GetValue(); }
			set { this.SetValue(value); }
		}
		/// <summary>
		/// Gets a value indicating whether this player preference has associated value in platform API.
		/// </summary>
		public bool HasValue
		{
			get
			{
				return PlayerPrefs.HasKey(this.key);
			}
		}
		/// <summary>
		/// Gets the value from underline storage or <see cref="defaultValue"/>
		/// and store a copy of value <b>if</b> <see cref="useCache"/> is <c>true</c>.
		/// </summary>
		public T GetValue([Optional]T defaultValue)
		{
			// try get underline cache.
			if (this.useCache && this._hasCacheValue)
			{
				// A cached value wins over a pending deferred value; SetValue on a back thread
				// never touches the cache, so a read there still returns the last committed value
				// until the queued write runs.
				return this._cacheValue;
			}
			// Without a cache hit, a value written from a back thread but not yet committed is
			// returned, so readers see the latest set before it reaches storage.
			if (this._isDeferred)
			{
				return this._deferValue;
			}
			if (!this.HasValue)
			{
				return defaultValue;
			}
			// An empty stored value counts as absent and yields defaultValue without filling the
			// cache.
			var prefVal = this.GetPrefsValue();
			if (prefVal.IsEmpty)
			{
				return defaultValue;
			}
			// Only values actually read from storage are cached; a default returned above is never
			// cached, so a later write by other code is still seen.
			this._cacheValue = this.Deserialize(prefVal);
			this._hasCacheValue = true;

			return this._cacheValue;
		}
		/// <summary>
		/// Store the given value into current platform API and cache a copy.
		/// Support <see cref="PackValue"/>, if the value is <c>null</c>. It would call <see cref="Delete"/> instead.
		/// Behaves like <c>PlayerPrefs.SetXXX; PlayerPrefs.Save()</c>.
		/// </summary>
		/// <remarks>
		/// Functions only on the main-thread, otherwise, the assign process also be queue to commit after invoking
		/// <see cref="MainThreadProcess.NextTick(System.Action)"/> if you call this method on other thread except for MainThread.
		/// <para>
		/// When <see cref="Process"/> is not MainThread, your call act like lazy write.
		/// A new value will be wait to commit, and cache after call to this function has done before the queued process invoking.
		/// </para>
		/// <para>
		/// An instance of <see cref="PlayerPref{T}"/> is guaranteed are thread-safe for set and get.
		/// </para>
		/// </remarks>
		/// <param name="value">
		/// A value to modifies.
		/// </param>
		public void SetValue(T value)
		{
			// Off the main thread only the pending value is stored; the storage write happens
			// later in Defer on the main thread.
			if (!Process.IsMain)
			{
				// This call dose not calling CancelDefer..
				// In that case, we only update the _deferValue, that wait to commit..
				// In order to reduce procedure waiting on MainThread, We must de anything but assigning a new value..
				//
				// Special, this feature is useful in asynchronous data binding in UI..
				// e.g:
				// --- Got a preference instance, with cache enabled.
				// --- Set value from back thread.
				// --- Repeating several set calls, eg. change GameSpeed from "Normal" to "Fast",
				//     or lower volume before sound mixer effect, you may expect always get the
				//     latest value before the new value commit to underline platform storage.
				// --- Also the "back-effect" of cache is changed immediately and safely, in a "lazy-write" mode.
				lock (this.sync)
				{
					this._deferValue = value;
					if (this._isDeferred)
					{
						// A commit is already queued and will pick up the newest _deferValue, so
						// repeated sets queue one commit, not one per call.
						return;
					}
					this._isDeferred = true;
				}
				Process.Main.NextTick(PlayerPref<T>.defer, this);
				return;
			}
			// A main-thread write supersedes any pending back-thread value; clearing the flag
			// makes the queued Defer return without writing.
			if (this._isDeferred)
			{
				this.CancelDefer();
			}
			var prefVal = this.Serialize(value);
			// An empty serialized form, such as a null value or an empty list, removes the key
			// instead of storing an empty entry.
			if (prefVal.IsEmpty)
			{
				this.Delete();
			}
			else
			{
				this.SetPrefsValue(prefVal);
			}
			if (this.autosave)
			{
				PlayerPrefs.Save();
			}
			// The cache keeps the caller's value, not the round-tripped one, so a later read
			// returns the same object that was set.
			this._cacheValue = value;
			this._hasCacheValue = true;
		}
		/// <summary>
		/// Pre-fetch the property value from underline storage.
		/// Install to cache only, without return the value to caller.
		/// </summary>
		/// <remarks>
		/// Functions only on the main-thread, otherwise, the pre-cache process also queue after invoking
		/// <see cref="MainThreadProcess.NextTick(System.Action)"/> to the main thread for process,
		/// that comfort with the "Main-Thread Single Object Mode"
		/// so the cache state may be lazy, until your next tick on main, or you should add call
		/// something like <see cref="MainThreadProcess.DoUpdate"/>
		/// to synchronous process transfer tasks to main, immediately.
		/// </remarks>
		public void PreCache()
		{
			// Off the main thread the work is re-queued through AutoPreCache, which skips it if
			// the cache was filled in the meantime.
			if (!Process.IsMain)
			{
				// self correcting
				Process.Main.NextTick(PlayerPref<T>.autoPreCache, this);
				return;
			}
			// A failed read or parse, like an absent value, leaves the cache unset, so GetValue
			// retries against storage later and yields its default meanwhile.
			try
			{
				var prefVal = this.GetPrefsValue();
				if (!this.HasValue || prefVal.IsEmpty) return;
				this._cacheValue = this.Deserialize(prefVal);
				this._hasCacheValue = true;
			}
			catch (Exception ex)
			{
				Log.Exception(ex, null);
			}
		}
		/// <summary>
		/// Removes the entry from platform API.
		/// </summary>
		public void Delete()
		{
			// After a delete the cache holds default(T) and is marked set, so reads return
			// default(T) without touching storage.
			PlayerPrefs.DeleteKey(this.key);
			// just synchronous, deferred property take "last-win".
			this._cacheValue = default(T);
			this._hasCacheValue = true;
		}
		/// <summary>Convert the provided value into underline type <see cref="PackValue"/> for serialization.</summary>
		/// <seealso cref="PackUtils.Context" />
		protected virtual PackValue Serialize(T value)
		{
			return PackUtils.Context.Serialize(value);
		}
		/// <summary>Convert the provided value into native type <see cref="T"/> for serialization.</summary>
		/// <seealso cref="PackUtils.Context" />
		protected virtual T Deserialize(PackValue value)
		{
			return PackUtils.Context.Deserialize<T>(value);
		}
		/// <summary>Gets a <see cref="PackValue"/> object from low-level platform API.</summary>
		/// <returns>A <see cref="PackValue"/> boxing a native type provide by low-level platform API.</returns>
		protected virtual PackValue GetPrefsValue()
		{
			PackValueType type;
			// http://docs.unity3d.com/Documentation/ScriptReference/PlayerPrefs.html
			// Run-time storage mechanism:
			// --- WebPlayer: Stores to a preference file on the hard drive.
			//     On Macintosh this is in ~/Library/Preferences folder (or inside ~/Library/Containers/<app bundle id>/Data/Library/Preferences for sandboxed apps), stored in a file named unity.<company name>.<product name>.plist,
			//     where the company and product name are the names set up in Project Settings. If you change either of these, you will not be able to read back any prefs you saved with the old name(s).
			//     On Windows it is stored in the registry key HKCU\Software\[company name]\[product name], where company and product name are the names set up in Project Settings (with spaces removed).
			// --- Other : Uses a (plite3) or similar database as specified by each build target.
			//     On iOS, documents directory of your game is backed-up by iTunes/iCloud, you will not see Library/Preferences directory in backed-up content of your game on the device. Thismeans that your PlayerPrefs are not going to be backed up as well. So do not store data that needs to be backed up in PlayerPrefs.
			//     Consider using Application.persistentDataPath for such data. That directory will be backed-up.
			if (!PackValue.ToNativeType(typeof(T), out type))
			{
				// default is string
				return PlayerPrefs.GetString(this.key);
			}
			// The PlayerPrefs getter must match the setter used for the same type, otherwise the
			// stored value is read as zero or empty.
			switch (type)
			{
				case PackValueType.Bool:
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.Int32:
					return PlayerPrefs.GetInt(this.key);
				// These types do not fit in an int or float without loss, so they go through the
				// string form.
				case PackValueType.UInt32:
				case PackValueType.Int64:
				case PackValueType.UInt64:
				case PackValueType.Double:
					// Int32 or double is not enough, but not support us to store it as float type.
					return PlayerPrefs.GetString(this.key);
				case PackValueType.Single:
					// Single is supported by PlayerPrefs API
					return PlayerPrefs.GetFloat(this.key);
				default: // String
					return PlayerPrefs.GetString(this.key);
			}
		}
		/// <summary>
		/// Cancel defer waiting.
		/// </summary>
		private void CancelDefer()
		{
			// Actually, "defer" still call "SetValue" after wait.
			lock (this.sync)
			{
				_isDeferred = false;
				_deferValue = default(T);
			}
		}
		/// <summary>
		/// Call by <see cref="SetValue"/> on back thread
		/// to push the latest value back to main thread.
		/// </summary>
		private static void Defer(PlayerPref<T> v)
		{
			// The flag is false when a main-thread SetValue or another Defer already committed or
			// cancelled this value.
			lock (v.sync)
			{
				if (!v._isDeferred)
				{
					// if value already commit on another MainThread call?
					return;
				}
				var value = v._deferValue;
				// The flag is cleared before SetValue so the main-thread path does not cancel again
				// and the write happens once.
				v.CancelDefer();
				v.SetValue(value);
			}
		}
		/// <summary>
		/// Call on main by <see cref="MainThreadProcess.NextTick(System.Action)"/>
		/// to immediately run cache preparation before next main tick if current call were on back thread.
		/// </summary>
		private static void AutoPreCache(PlayerPref<T> v)
		{
			if (!v._hasCacheValue)
			{
				v.PreCache();
			}
		}
		/// <summary>Gets a value with specific type.</summary>
		/// <seealso cref="Value" />
		public static implicit operator T(PlayerPref<T> instnace)
		{
			// A null instance converts to default(T) instead of throwing.
			return instnace != null ? instnace.GetValue() : default(T);
		}
		/// <summary>
		/// Cache a <see cref="Moana.PlayerPref"/>, if a <see cref="PlayerPref{T}"/> for
		/// the given <see cref="key"/> is not exist.
		/// </summary>
		/// <seealso cref="PlayerPrefCache" />
		public static implicit operator PlayerPref<T>(string key)
		{
			object occupant;
			var c = PlayerPrefCache.Default;
			// One instance per key is shared so all users see the same cache and pending value; a
			// key held by another type throws.
			if (c.GetOfType(key, typeof(PlayerPref<T>), out occupant))
			{
				return (PlayerPref<T>)occupant;
			}
			var instance = new PlayerPref<T>(key);
			c.Occupy(key, instance);
			return instance;
		}
	}
}
