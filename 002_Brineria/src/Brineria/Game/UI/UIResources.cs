/*
 * Downloads UI textures from the streaming assets folder and caches them by name. Textures.Get
 * normalizes a name, builds the URL and returns a shared WebTexture. Each WebTexture starts at
 * most one WWW request, queues callbacks until the request finishes, then hands all of them the
 * result. Every request goes through one lazily created JobQueue, which is limited to one job at a
 * time and is driven by Runtime.Main.OnUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using BRARIMEX;
using Promises;

namespace Brineria.Game.UI
{
    public class UIResources
    {
        protected static JobQueue jobQueue;

        /// <summary>
        /// The first call with canCreate true creates the queue and hooks its Process into the main
        /// update loop once. Before that, a call with canCreate false returns null.
        /// </summary>
        public static JobQueue GetJobQueue(bool canCreate = true)
        {
            if (jobQueue != null)
                return jobQueue;

            if (!canCreate)
                return null;

            jobQueue = new JobQueue() { MaxCount = 1 };

            Runtime.Main.OnUpdate += jobQueue.Process;

            return jobQueue;
        }

        #region CLASS DEFINITIONS
        public class Textures
        {
            public string url = string.Empty;
            public string extension = ".png";
            public bool forceExtension = true;

            public bool toTitleCase = false;
            public bool toLower = false;

            public readonly Dictionary<string, WebTexture> cache;

            public Textures()
            {
                cache = new Dictionary<string, WebTexture>();
            }

            public WebTexture Get(string name)
            {
                // Lowercasing runs before title-casing, so with both flags on, "WOOD" becomes
                // "wood" and then "Wood".
                if (toLower)
                    name = name.ToLower();

                if (toTitleCase && !char.IsUpper(name[0]))
                    name = char.ToUpper(name[0]) + name.Substring(1);

                WebTexture value;
                if (cache.TryGetValue(name, out value))
                    return value;

                // The entry is cached before the download starts, so repeated requests for the
                // same name share one WebTexture and one request.
                value = cache[name] = new WebTexture();

                string server = null;
                // For example, url "icons/", name "Wood" and extension ".png" give
                // "icons/Wood.png". The null server formats as empty, so the download path is
                // streamingAssetsPath + "/Flash/" + suffix, then URI-escaped.
                string suffix = url + (forceExtension ? Path.ChangeExtension(name, extension) : name);
                string download = string.Format("{0}{1}/Flash/{2}", server, Application.streamingAssetsPath, suffix);

                download = Uri.EscapeUriString(download);

                // Once loaded, the texture is renamed to the normalized name.
                value.GetTexture(x => {
                    if (x)
                        x.name = name;
                });

                value.Download(download);

                return value;
            }

            /// <summary>
            /// Null or empty names get an immediate null callback without touching the cache, and a
            /// null callback does nothing.
            /// </summary>
            public void Get(string name, Action<Texture2D> callback)
            {
                if (callback == null)
                    return;

                if (string.IsNullOrEmpty(name))
                {
                    callback(null);
                    return;
                }

                Get(name).GetTexture(callback);
            }

            /// <summary>
            /// Holds one download's state. A recorded error makes every later request return null
            /// at once. A missing texture means callers wait. A loaded texture is returned
            /// directly.
            /// </summary>
            public class WebTexture
            {
                protected Deferred deferred = new Deferred();
                protected string error;
                protected EventList<Action<Texture2D>> waiting;

                public Texture2D texture;
                public WWWFactory request;

                public void GetTexture(Action<Texture2D> callback)
                {
                    if (callback == null)
                        return;

                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError("LAST DOWNLOAD ERROR: " + error);
                        callback(null);
                    }
                    else if (texture == null)
                    {
                        waiting += callback;
                    }
                    else
                    {
                        callback(texture);
                    }
                }

                public void Download(string url)
                {
                    // Only the first call starts a request; later calls, even with a different
                    // url, are ignored.
                    if (request != null)
                        return;

                    request = new WWWFactory(url);
                    request.Completed += OnComplete;
                    UIResources.GetJobQueue().Schedule(request);
                }

                public void Revoke(Action<Texture2D> action)
                {
                    waiting -= action;
                }

                private void OnComplete(IJob job)
                {
                    OnComplete((job as WWWJob).WWW);
                }

                /// <summary>
                /// Stores the error or a non-readable texture, then runs all waiting callbacks once
                /// with the texture, which is null on error, and clears the list. If a callback
                /// throws, the exception is logged and the deferred is rejected instead of
                /// resolved. With no waiting callbacks the method returns before touching the
                /// deferred.
                /// </summary>
                private void OnComplete(WWW www)
                {
                    this.error = www.error;

                    if (string.IsNullOrEmpty(error))
                    {
                        texture = www.textureNonReadable;
                    }
                    else
                    {
                        Debug.LogError("DOWNLOAD ERROR: " + error + " URL: " + www.url);
                    }

                    if (waiting == null)
                        return;

                    try
                    {
                        waiting.Execute(texture);
                        deferred.TryResolve();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                        BRARIMEX.Promise.TryReject(deferred, null);
                    }

                    waiting = null;
                }
            }
        }
        #endregion
    }
}
