/*
 * Provides the build version, loaded lazily from version.txt under streaming assets and parsed
 * into a VersionInfo. It falls back to VersionInfo.Now when the file is missing, empty or cannot
 * be parsed, and the result is cached in static fields after the first read.
 */
using System;
using System.IO;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game {

    public class GameInfo {
        protected static bool wasVersionInit;
        protected static VersionInfo version;

        public static VersionInfo Version
        {
            get
            {
                if (wasVersionInit)
                    return version;

                var versionData = LoadFromStreamingAssets("version.txt", timeout: 1000);

                var isValid = false;

                if (!string.IsNullOrEmpty(versionData))
                {
                    using (var sr = new StringReader(versionData))
                    {
                        isValid = VersionInfo.ParseFile(sr, out version);
                    }
                }   
                
                if(!isValid)
                {
                    version = VersionInfo.Now;
                }

                wasVersionInit = true;
                return version;
            }
        }

        /// <summary>
        /// Paths containing :// are loaded with WWW, spinning on the calling thread until the load
        /// is done and returning null once the stopwatch passes timeout milliseconds. Other paths
        /// are read from the file directly. Any load error or missing file gives null.
        /// </summary>
        public static string LoadFromStreamingAssets(string path, int timeout = 1000)
        {
            string uri = Path.Combine(Application.streamingAssetsPath, path);

            if (uri.Contains("://"))
            {
                // try www
                using (var www = new WWW(uri))
                {
                    var sw = NativeStopwatch.StartNew();

                    // ensure loading operatin end
                    while (!www.isDone)
                        if (sw.Milliseconds > timeout) return null;

                    if (string.IsNullOrEmpty(www.error))
                    {
                        return www.text;
                    }
                }
            }
            else if (File.Exists(uri))
            {
                return File.ReadAllText(uri);
            }

            return null;
        }

        /// <summary>
        /// Does not set wasVersionInit, so if this is called before Version is first read, that
        /// first read loads the file and replaces this value.
        /// </summary>
        public static void SetVersion(VersionInfo info)
        {
            version = info;
        }
    }
}
