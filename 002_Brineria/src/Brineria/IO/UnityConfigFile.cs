/*
 * Base ScriptableObject for configuration assets that remembers the path each was found at. Load
 * maps a path by its prefix: Resources/ paths go through Resources.Load and Validate, while
 * Assets/ and unrecognized paths give null. LoadAny returns the first path that loads and
 * CreateAny the first that creates. Create only returns a new in-memory instance with a warning.
 * CreateAsset builds a file path under the project folder and prepares its directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BRARIMEX;
using UnityEngine;

namespace Brineria.IO
{
    public class UnityConfigFile : ScriptableObject
    {
        public const string RESOURCE_PATH = "Resources/";
        public const string EDITOR_ASSETS_PATH = "Assets/";



        /// <summary>
        /// Set by Validate and CreateAsset to the path the asset was found or made for.
        /// </summary>
        [SerializeField] protected string path;



        public UnityConfigFile()
        {
        }

        protected enum PathType { None = 0, Resource, EditorAssets, Unknown }



        public string Path { get { return path; } }
   
        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        public static T CreateAny<T>(IList<string> paths, bool overwrite) where T : UnityConfigFile
        {
            var count = BRARIMEXLinq.TryGetCount(paths);
            T result = null;
            // The work happens in the increment step, which runs Create; the condition stops once
            // a result exists, so with Create always returning an instance only paths[0] is used.
            for (int i = 0; i < count && result == null; result = Create<T>(paths[i], false), ++i) { }
            return result;
        }


        public static T LoadAny<T>(params string[] paths) where T : UnityConfigFile
        {
            // The cast sends the params array to the IList overload.
            return LoadAny<T>((IList<string>)paths);
        }

        public static T LoadAny<T>(IList<string> paths) where T : UnityConfigFile
        {
            T loaded = null;
            var count = BRARIMEXLinq.TryGetCount(paths);
            for (int i = 0; i < count; ++i) {
                loaded = Load<T>(paths[i]);
                // The first path that yields an asset wins; if none does, null is returned.
                if (loaded) { return loaded; }
            }

            return loaded;
        }

        public static T Load<T>(string path) where T : UnityConfigFile
        {
            PathType pathType = GetPathType(path);
            string resPath;
            UnityEngine.Object asset;
            switch (pathType) {
                case PathType.None: return null;
                case PathType.Resource:
                    // Strips the prefix and extension, so "Resources/Config/Game.asset" becomes
                    // "Config/Game" as Resources.Load expects.
                    resPath = System.IO.Path.ChangeExtension(path.Substring(RESOURCE_PATH.Length), null);
                    asset = Resources.Load(resPath, typeof(UnityEngine.Object));
                    break;
                case PathType.EditorAssets:
                    // Assets/ paths are not loaded here and give null.
                    return null;
                default: Debug.LogError(string.Format("Unknown path type <{0}>!", path)); return null;
            }

            return Validate<T>(asset, GetPathPrefix(pathType), path);
        }

        public static T Create<T>(string path, bool overwrite) where T : UnityConfigFile
        {
            // path and overwrite are ignored; the new instance exists only in memory.
            Debug.LogWarning("The configuration files cannot be saved while runtime!");
            return ScriptableObject.CreateInstance<T>();
        }

        protected static T CreateAsset<T>(string path, bool overwrite) where T : UnityConfigFile
        {
            // For example "Config/Game" becomes "Assets/Config/Game.asset" under the project folder.
            var assetPath = System.IO.Path.ChangeExtension(EDITOR_ASSETS_PATH + path, ".asset");
            // Application.dataPath is the project's Assets folder, so its parent directory plus
            // assetPath gives the full file path.
            var filePath = System.IO.Path.GetDirectoryName(Application.dataPath) + "/" + assetPath;
            // Refuses to replace an existing file unless overwrite is set.
            if (!overwrite && File.Exists(filePath)) {
                Debug.LogError(string.Format("The configuration file creation have failed: file already exist by path: <{0}>!", filePath));
                return null;
            }

            var dir = System.IO.Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); }

            var asset = ScriptableObject.CreateInstance<T>();
            if (asset == null) {
                Debug.LogError(string.Format("Fail to create configuration file of type: {0}", typeof(T)));
                return null;
            }
            // The stored path is the one passed in, without the Assets/ prefix or .asset
            // extension.
            asset.path = path;

            return asset;
        }

        protected static T Validate<T>(UnityEngine.Object asset, string pathType, string path) where T : UnityConfigFile
        {
            // A missing asset is a warning and a wrong type an error; both return null.
            if (asset == null) {
                Debug.LogWarning(NotExistText(pathType, path));
                return null;
            }

            var castAsset = asset as T;
            if (castAsset == null) {
                Debug.LogError(WrongTypeText(pathType, path, asset.GetType(), typeof(T)));
                return null;
            }

            // Records the full prefixed path the asset was loaded from.
            castAsset.path = path;
            return castAsset;
        }

        protected static PathType GetPathType(string path)
        {
            if (TextUtils.IsNullOrEmpty(path)) { return PathType.None; }

            // Paths with neither prefix give None, so Load returns null for them without logging.
            if (path.StartsWith(RESOURCE_PATH)) { return PathType.Resource; }
            if (path.StartsWith(EDITOR_ASSETS_PATH)) { return PathType.EditorAssets; }

            return PathType.None;
        }

        protected static string GetPathPrefix(PathType pathType)
        {
            switch (pathType) {
                case PathType.Resource: return RESOURCE_PATH;
                case PathType.EditorAssets: return EDITOR_ASSETS_PATH;
            }

            return null;
        }

        protected static string NotExistText(string pathType, string path)
        {
            return string.Format("Configuration file was not found within <{0}> by path <{1}>! ", pathType, path);
        }

        protected static string WrongTypeText(string pathType, string path, Type type, Type excpected)
        {
            return string.Format("Configuration file within <{0}> by path <{1}> has wrong type <{2}>! Expected type: <{3}>!",
                                 pathType, path, type, excpected);
        }
    }
}
