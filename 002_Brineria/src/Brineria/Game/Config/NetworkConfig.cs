/*
 * Resolves the local server's host directory from serialized settings. LocalServerSettings picks a
 * root by HostType: the explicit rootDirectory, a directory read from a host file under the user's
 * application-data folder, or Application.persistentDataPath. It then appends relativeDirectory.
 * When the chosen root is null or empty, it falls back to the persistentDataPath root.
 */
using System;
using System.IO;
using System.Text;
using Brineria.IO;
using UnityEngine;

namespace Brineria.Game.Config
{
    [ConfigPath("Resources/Settings/NetworkConfig")]
    public class NetworkConfig : ConfigFile<NetworkConfig>
    {
        public LocalServerSettings localServer = new LocalServerSettings();

        public static string GetDropboxDirectory()
        {
            // Returns null when the host file is absent. Otherwise the file's second line is
            // Base64-decoded and read as ASCII text.
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var hostPath = string.Format("{0}/{1}", appData, "Dropbox/host.db");
            if (!File.Exists(hostPath))
            {
                return null;
            }
            var info = File.ReadAllLines(hostPath);
            var encodedBytes = Convert.FromBase64String(info[1]);
            return Encoding.ASCII.GetString(encodedBytes);
        }

        [Serializable]
        public class LocalServerSettings
        {
            public enum HostType
            {
                Default,
                RootDirectory,
                Dropbox
            }

            public HostType hostType;
            public string rootDirectory;
            public string relativeDirectory = "host/MN";

            public string GetHostDirectory()
            {
                // Example: RootDirectory with an empty rootDirectory gives null here, so by
                // default the result becomes persistentDataPath plus /host/MN.
                return GetDirectory(hostType) ?? GetDirectory(HostType.Default);
            }

            protected string GetDirectory(HostType value)
            {
                var root = GetRootDirectory(value);
                return !string.IsNullOrEmpty(root)
                    ? string.Format("{0}/{1}", root, relativeDirectory)
                    : null;
            }

            protected string GetRootDirectory(HostType value)
            {
                switch (value)
                {
                    case HostType.RootDirectory:
                        return rootDirectory;
                    case HostType.Dropbox:
                        return GetDropboxDirectory();
                    default:
                        return Application.persistentDataPath;
                }
            }
        }
    }
}
