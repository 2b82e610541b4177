/*
 * Stores cached assets as files under one root directory, turning each CacheUri into a file
 * location through the static GetFileUrl. Read, write, copy, move and delete methods resolve that
 * location and hand the file work to FileUtility. Each write first creates the target directory
 * and then calls the OnFileModify hook before touching the disk. Count, GetCacheSize, GetFiles and
 * Clear refresh the root DirectoryInfo first, and when the root is missing they return zero or do
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BRARIMEX;
using BRARIMEX.IO;
namespace Brineria.ResourceSystem
{
    /// <summary>
    /// Caching the assets with assets uri (<see cref="AssetUri"/>) to the disk storage.
    /// </summary>
    public class FileSystemCache : TinyDisposableObject
    {
        /// <summary>
        /// DirectoryInfo caches its state, so every member reading Exists calls Refresh first.
        /// </summary>
        public DirectoryInfo rootDirectory;
        protected string rootDirectoryPath;

        public FileSystemCache(string rootDirectoryPath)
            : base()
        {
            this.rootDirectoryPath = rootDirectoryPath;
            this.rootDirectory = new DirectoryInfo(rootDirectoryPath);
        }

        public int Count
        {
            get
            {
                // Without Refresh, Exists could keep an old answer after Save created the
                // directory or Clear deleted it.
                rootDirectory.Refresh();
                if (!rootDirectory.Exists) { return 0; }
                // Counts files of any name in every subdirectory, not only the top level.
                var filePaths = Directory.GetFiles(this.rootDirectoryPath, "*", SearchOption.AllDirectories);
                return filePaths == null ? 0 : filePaths.Length;
            }
        }

        /// <summary>
        /// Get total size of cached files. (unit: byte)
        /// </summary>
        public long GetCacheSize()
        {
            long size = 0;
            rootDirectory.Refresh();
            if (!rootDirectory.Exists) { return size; }
            // It can't correct if using "*.assets" and "*.raws".
            var files = rootDirectory.GetFiles("*", SearchOption.AllDirectories);
            // Adds up each file's length in bytes. The loop order does not affect the total.
            for (int i = (files.Length - 1); i >= 0; i--)
            {
                size += files[i].Length;
            }
            return size;
        }
		
        public string GetFilePath(CacheUri cacheUri)
        {
            // Uses the same URL that GetFileUrl builds, so reads, writes, deletes and Touch all
            // resolve one key to the same file.
            return GetFileUrl(cacheUri).AsText(tryScheme: false);
        }

        public AssetUrl GetFileUrl(CacheUri key)
        {
            return GetFileUrl(key, this.rootDirectoryPath);
        }

        #region IStorage<CacheRequest>
        public bool Exist(CacheUri key)
        {
            var path = GetFilePath(key);
            return FileUtility.Exist(path);
        }

        public bool Get(CacheUri key, out byte[] value)
        {
            var path = GetFilePath(key);
            return FileUtility.GetBytes(path, out value);
        }

        public bool Get(CacheUri key, out string text)
        {
            var path = GetFilePath(key);
            return FileUtility.GetText(path, out text);
        }

        /// <summary>
        /// Find all keys.
        /// </summary>
        /// <returns>File counts.</returns>
        public int GetFiles(IList paths, IList<CacheUri> keys, string pattern = "*")
        {
            rootDirectory.Refresh();
            if (!rootDirectory.Exists) { return 0; }
            // Each returned path begins with the root path, so cutting this many characters leaves
            // the part relative to the root.
            int directoryCutLength = this.rootDirectoryPath.Length;
            var files = Directory.GetFiles(this.rootDirectoryPath, pattern, SearchOption.AllDirectories);
            var count = files.Length;
            for (int i = 0; i < count; i++)
            {
                var path = files[i];
                var path_retrieved = default(TextPiece);
                path_retrieved = new TextPiece(path, directoryCutLength);
                // The cut text keeps the separator when the root path has no trailing slash. For
                // root "cache" and file "cache/ui/a.png", "/ui/a.png" becomes "ui/a.png".
                switch (path_retrieved[0])
                {
                    case '/':
                    case '\\':
                        path_retrieved = path_retrieved.Skip(1);
                        break;
                }
                // Parse the key from the relative path.
                var key = CacheUri.Parse(new FilePathInfo(path_retrieved));
                // Keys and paths are appended side by side, so index i in both lists refers to one
                // file. Neither list is cleared first.
                keys.Add(key);
                paths.Add(path_retrieved.text);
            }
            return count;
        }

        public bool Save(CacheUri key, byte[] value, bool overwrite)
        {
            object error;
            var fileUrl = GetFileUrl(key);
            // The directory has to exist before the file can be written.
            FileUtility.CreateDirectory(fileUrl);
            string path = fileUrl.AsText(tryScheme: false);
            // The hook runs before the write, so it fires even when the write then fails.
            this.OnFileModify(key, path);
            // The error is dropped here, and callers only see success or failure.
            if(FileUtility.WriteSafely(path, value, overwrite, out error)) { return true; }
            return false;
        }

        public bool Save(CacheUri key, string value, bool overwrite)
        {
            object error;
            return Save(key, value, overwrite, out error);
        }

        /// <summary>
        /// Same steps as the other writes, but it passes the write error back to the caller.
        /// </summary>
        public bool Save(CacheUri key, string value, bool overwrite, out object error)
        {
            var fileUrl = GetFileUrl(key);
            string path = fileUrl.AsText(tryScheme: false);
            FileUtility.CreateDirectory(fileUrl);
            OnFileModify(key, path);
            return FileUtility.WriteSafely(path, value, overwrite, out error);
        }

        public bool Save(CacheUri key, Stream value, bool overwrite)
        {
            object error;
            var fileUrl = GetFileUrl(key);
            FileUtility.CreateDirectory(fileUrl);
            string path = fileUrl.AsText(tryScheme: false);
            OnFileModify(key, path);
            if (FileUtility.WriteSafely(path, value, overwrite, out error)) { return true; }
            return false;
        }

        /// <summary>
        /// Copy from file and return path of cached file.
        /// </summary>
        public string SaveFile(CacheUri key, string filePath, bool overwrite, out object error)
        {
            var fileUrl = GetFileUrl(key);
            FileUtility.CreateDirectory(fileUrl);
            string path = fileUrl.AsText(tryScheme: false);
            OnFileModify(key, path);
            // Returns null on failure and the cached file's path on success.
            return FileUtility.CopyFileSafely(filePath, path, overwrite, out error) ? path : null;
        }

        /// <summary>
        /// Move from file and return path of cached file.
        /// </summary>
        public string MoveFile(CacheUri key, string filePath, bool overwrite, out object error)
        {
            var fileUrl = GetFileUrl(key);
            FileUtility.CreateDirectory(fileUrl);
            string path = fileUrl.AsText(tryScheme: false);
            OnFileModify(key, path);
            // On failure this returns the source path, not null as SaveFile does, so a caller
            // cannot detect failure by checking for null.
            return FileUtility.MoveFileSafely(filePath, path, out error) ? path : filePath;
        }

        public bool Delete(CacheUri key)
        {
            var path = GetFilePath(key);
            // The hook fires whether or not the file exists.
            this.OnFileModify(key, path);
            return FileUtility.DeleteFile(path);
        }
        #endregion IStorage<CacheRequest>

        public virtual void Clean()
        {
            // These cached files don't need to clean.
        }

        public virtual void Clear()
        {
            rootDirectory.Refresh();
            if (!rootDirectory.Exists) { return; }
            // Removes the root and everything under it, so the root no longer exists until a later
            // write creates directories again.
            rootDirectory.Delete(true);
        }

        public bool Touch(CacheUri key)
        {
            var path = GetFilePath(key);
            if (path == null) { return false; }
            if (!File.Exists(path)) { return false; }
            // The last access time serves as a usage stamp that GetLastTouch reads back. A missing
            // file returns false.
            File.SetLastAccessTimeUtc(path, DateTime.UtcNow);
            return true;
        }

        public DateTime GetLastTouch(CacheUri key)
        {
            var path = GetFilePath(key);
            // A missing file is reported as default(DateTime) and not as an exception.
            if (path == null) { return default(DateTime); }
            if (!File.Exists(path)) { return default(DateTime); }
            return File.GetLastAccessTimeUtc(path);
        }

        /// <summary>
        /// Subclasses receive the key and resolved path before each write, copy, move or delete.
        /// </summary>
        protected virtual void OnFileModify(CacheUri key, string path)
        {
        }

        /// <summary>
        /// Builds the cache layout for any directory. The key's directory goes under the given
        /// directory, and its extension is kept. With a valid hash the filename gets "-" plus the
        /// version, or the hash text, so filename "icon" with version 3 becomes "icon-3". Without a
        /// valid hash it stays "icon".
        /// </summary>
        public static AssetUrl GetFileUrl(CacheUri key, string directory)
        {
            var uri = key.uri;
            var fileUrl = new AssetUrl()
            {
                scheme = AssetUrlScheme.FILE,
                directory = FileUtility.PathCombine(directory, uri.directory),
            };
            var hash = key.hash;
            if (hash.IsValid)
            {
                var filename = TextArrayWriter.Create();
                filename.Write(uri.filename);
                filename.Write('-');
                var isVersion = hash.IsVersion;
                if (isVersion)
                {
                    filename.Write(hash.Version);
                }
                else
                {
                    filename.Write(hash.ToString());
                }
                fileUrl.filename = filename.AsText(true);
            }
            else
            {
                fileUrl.filename = uri.filename;
            }
            fileUrl.extension = uri.extension;
            return fileUrl;
        }
    }
}
