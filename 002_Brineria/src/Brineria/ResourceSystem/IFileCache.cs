/*
 * A keyed file cache that raises DeletingAll, FileModifying and FileModified events; keys map to
 * URLs, paths, file contents or read streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
    public interface IFileCache<TKey> :
        ICache<TKey>
    {
        event Action DeletingAll;
        event FileCacheEvent<TKey> FileModifying;
        event FileCacheEvent<TKey> FileModified;

        AssetUrl BaseUrl {get;}
        AssetUrl GetUrl (TKey key);
        string GetPath (TKey key);
        Fact GetFile (TKey key, out string value);
        Fact GetReadStream (TKey key, out Stream value);


        /// <summary>
        /// Files can be moved in or saved as text or bytes, each with an overwrite flag and a Fact
        /// result.
        /// </summary>
        Fact MoveFile (TKey key, string filePath, bool overwrite, out string cachePath);
        Fact SaveFile (TKey key, string value, bool overwrite);
        Fact SaveFile (TKey key, byte[] value, bool overwrite);

        /// <summary>
        /// Fills the parallel keys and paths lists; the pattern defaults to "*".
        /// </summary>
        int GetPaths (
            IList<TKey> keys,
            IList<string> paths,
            string pattern = "*");
    } 
}
