/*
 * Supplies text either from a Unity TextAsset or by downloading it from a URL, synchronously
 * through Load or asynchronously through LoadAsync. Both paths first resolve AsSource to the
 * configured Source, which is forced to Local on mobile platforms, and then dispatch by source
 * type. A failed remote load falls back to the local asset. When tokens are set, the URL is passed
 * through BRARIMEX.PackFormat.Format. Saving is not supported, and disposal unloads the asset.
 */
using Brineria.ResourceSystem;
using Project.Game.Configuration;
using System;
using UnityEngine;

namespace Brineria.Data
{
    [Serializable]
    public class TextDataSource : BRARIMEX.DisposableObject, IDataSource<string>
    {
        /// <summary>
        /// Timeout used by the overloads that take none.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 3000;

        public TextAsset textAsset;
        public string url = string.Empty;
        
        [SerializeField]
        protected ConfigSourceType source = ConfigSourceType.Local; // Default value.

        public BRARIMEX.Serialization.IPackReadOnly tokens;

        public static ConfigSourceType GetDefaultSourceType()
        {
            // Mobile builds default to the bundled asset, and other platforms default to the
            // remote URL.
            if (Application.isMobilePlatform)
            {
                return ConfigSourceType.Local;
            }

            return ConfigSourceType.Remote;
        }

        public ConfigSourceType Source
        {
            get
            {
                // On mobile the stored value is ignored and Local is always reported, although the
                // setter still stores what it is given.
                if (Application.isMobilePlatform)
                {
                    return ConfigSourceType.Local;
                }

                return this.source;
            }

            set
            {
                this.source = value;
            }
        }

        public string GetUrl()
        {
            // Without tokens, the raw url is returned unchanged.
            if (this.tokens == null || this.tokens.Count < 1)
            {
                return this.url;
            }

            return BRARIMEX.PackFormat.Format(url, this.tokens);
        }

        public string Load()
        {
            return Load(this.Source, DEFAULT_TIMEOUT);
        }

        public string Load(int timeout)
        {
            return Load(this.Source, timeout);
        }

        public string Load(ConfigSourceType sourceType, int timeout = DEFAULT_TIMEOUT)
        {
            if (sourceType == ConfigSourceType.AsSource)
            {
                sourceType = this.Source;
            }

            // Source itself may hold AsSource, so a second check settles on Local.
            if (sourceType == ConfigSourceType.AsSource)
            {
                sourceType = ConfigSourceType.Local;
            }

            var result = LoadBySourceType(sourceType, timeout);
            if (result != null)
            {
                return result;
            }

            // If no data is loaded from remote, try to load from local.
            if (sourceType == ConfigSourceType.Remote)
            {
                result = LoadBySourceType(ConfigSourceType.Local, timeout);
            }

            // Null when every attempted source produced nothing. An empty local text comes back as
            // an empty string, unlike LoadAsync, which rejects it.
            return result;
        }

        public string LoadBySourceType(ConfigSourceType sourceType, int timeout = DEFAULT_TIMEOUT)
        {
            switch (sourceType)
            {
                case ConfigSourceType.Local:
                    return this.textAsset != null ? this.textAsset.text : null;

                case ConfigSourceType.Remote:

                    var url = GetUrl();
                    // Blocking download. A rejected result maps to null so Load can fall back to
                    // the local asset. The URL is not checked for emptiness here.
                    var data = WebRequestUtility.DownloadString(url, false, timeout);
                    if (BRARIMEX.Promise.IsRejected(data))
                    {
                        return null;
                    }

                    return data.Result;

                default:
                    // AsSource and any other value yield null here, because only Load resolves
                    // AsSource.
                    return null;
            }
        }

        public BRARIMEX.IFuture<string> LoadAsync()
        {
            return LoadAsync(this.Source, DEFAULT_TIMEOUT);
        }

        public BRARIMEX.IFuture<string> LoadAsync(int timeout)
        {
            return LoadAsync(this.Source, timeout);
        }

        public BRARIMEX.IFuture<string> LoadAsync(ConfigSourceType sourceType, int timeout = DEFAULT_TIMEOUT)
        {
            if (sourceType == ConfigSourceType.AsSource)
            {
                sourceType = this.Source;
            }

            if (sourceType == ConfigSourceType.AsSource)
            {
                sourceType = ConfigSourceType.Local;
            }

            // Fallback to the local asset is always enabled from this entry point.
            return LoadAsyncBySourceType(sourceType, true, timeout);
        }

        public BRARIMEX.IFuture<string> LoadAsyncBySourceType(ConfigSourceType sourceType, bool fallback, int timeout = DEFAULT_TIMEOUT)
        {
            switch (sourceType)
            {
                case ConfigSourceType.Remote:

                    // Try to load from remote.
                    BRARIMEX.IFuture<string> remoteLoading = null;
                    {
                        var url = GetUrl();
                        // An empty URL skips the request and leaves remoteLoading null. A future
                        // that is already resolved is returned directly.
                        if (!string.IsNullOrEmpty(url))
                        {
                            remoteLoading = WebRequestUtility.DownloadString(url, true, timeout);
                            if (BRARIMEX.Promise.IsResolved(remoteLoading))
                            {
                                return remoteLoading;
                            }
                        }
                    }

                    // if fallback is TRUE, then try to load from local. 
                    if (fallback)
                    {
                        // With no request, or one that has already failed, the local asset is
                        // loaded at once. Passing false for fallback changes nothing, because the
                        // Local branch never uses it.
                        if (remoteLoading == null || BRARIMEX.Promise.IsRejected(remoteLoading))
                        { 
                            return LoadAsyncBySourceType(ConfigSourceType.Local, false, timeout);
                        }

                        // A pending request gets a continuation that replaces a later failure with
                        // the local load, so the caller sees a single future either way.
                        return remoteLoading.CatchThen(e => LoadAsyncBySourceType(ConfigSourceType.Local, false, timeout));
                    }

                    // Without fallback, the caller gets the remote future as is, or a rejection
                    // when no URL was set.
                    return remoteLoading ?? BRARIMEX.Promise.Reject<string>("URL is empty!");

                case ConfigSourceType.Local:

                    // Load from local asset.
                    string localData = null;
                    if (this.textAsset != null)
                    {
                        localData = this.textAsset.text;
                    }
                    
                    // A null asset and an empty text are both treated as missing and rejected with
                    // a message naming the URL.
                    if (!string.IsNullOrEmpty(localData))
                    {
                        return BRARIMEX.Promise.Resolve<string>(localData);
                    }

                    return BRARIMEX.Promise.Reject<string>(AssetEmptyError());

                default:
                    // Reached for AsSource when this method is called directly, because it does
                    // not resolve AsSource itself.
                    return BRARIMEX.Promise.Reject<string>(new ArgumentOutOfRangeException("sourceType", sourceType, null));
            }
        }

        public bool Save(string data)
        {
            // Not supported.

            return false;
        }

        public BRARIMEX.IFuture SaveAsync(string data)
        {
            // Not supported.

            return BRARIMEX.Promise.Reject();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The asset is released only on explicit disposal and then nulled, so later local
            // loads yield null or a rejection.
            if (!disposing)
            {
                return;
            }

            if (this.textAsset == null)
            {
                return;
            }

            Resources.UnloadAsset(this.textAsset);
            this.textAsset = null;
        }

        protected object AssetEmptyError()
        {
            return "Empty text asset: " + GetUrl();
        }

        protected object WebEmptyError()
        {
            return "WWW response is empty! " + GetUrl();
        }

        /// <summary>
        /// Error messages are plain strings ending with the current URL. This one puts the request
        /// error on its own line before the URL.
        /// </summary>
        protected object WebRequestError(string error)
        {
            return "WWW request error: " + error + "\n" + GetUrl();
        }

        protected object WebTimeoutError()
        {
            return "WWW request timeout: " + GetUrl();
        }
    }
}
