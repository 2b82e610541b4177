/*
 * A file cache stored in a directory tree. Subclasses map keys to urls through GetUrl and relative
 * paths back to keys through GetKey. Saves, moves and deletes raise the modifying event before
 * touching disk and the modified event only after success, so listeners such as pack caches can
 * release files first. Count, size and path listings rescan the disk on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public abstract class DirectoryCache<TKey> : FileCacheEvents<TKey>, IDirectoryCache<TKey>
	{
		protected string name;
		protected IManifest manifest;
		protected AssetUrl baseUrl;

		protected string rootDirectoryPath;
		protected DirectoryInfo rootDirectory;

		#region Constructors

		/// <summary>
		/// The string form parses the path into a url, defaulting to the file scheme. The url form
		/// instead derives the directory path from the url's text.
		/// </summary>
		protected DirectoryCache(string basePath)
		{
			this.rootDirectoryPath = basePath;
			this.rootDirectory = new DirectoryInfo(rootDirectoryPath);
			this.baseUrl = AssetUrl.Parse(basePath);
			if (baseUrl.scheme == null)
				baseUrl.scheme = "file";
		}

		protected DirectoryCache(AssetUrl baseUrl)
		{
			this.baseUrl = baseUrl;
			this.rootDirectoryPath = baseUrl.AsText(false, true, true, false, false, false);
			this.rootDirectory = new DirectoryInfo(rootDirectoryPath);
		}

		#endregion

		#region Getters

		public bool CanWrite
		{
			get { return true; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public AssetUrl BaseUrl
		{
			get { return baseUrl; }
		}

		public IManifest Manifest
		{
			get { return manifest; }
		}

		public DirectoryInfo RootDirectory
		{
			get { return rootDirectory; }
		}

		public int Count
		{
			get
			{
				// Refresh reloads the cached directory state so that Exists reflects the disk now.
				rootDirectory.Refresh();
				if (!rootDirectory.Exists)
					return 0;
				var files = Directory.GetFiles(rootDirectoryPath, "*", SearchOption.AllDirectories);
				return files == null ? 0 : files.Length;
			}
		}

		/// <summary>
		/// Sums file lengths across all subdirectories; returns 0 when the root is missing.
		/// </summary>
		public long TotalCacheSize()
		{
			var result = 0L;
			rootDirectory.Refresh();
			if (!rootDirectory.Exists)
				return result;
			var files = rootDirectory.GetFiles("*", SearchOption.AllDirectories);
			for (var i = files.Length - 1; i >= 0; i--)
				result += files[i].Length;
			return result;
		}

		#endregion

		#region Read

		public bool Exist(TKey key)
		{
			var path = GetPath(key);
			return FileUtility.Exist(path);
		}

		public Fact GetFile(TKey key, out string value)
		{
			var path = GetPath(key);
			return FileUtility.GetText(path, out value);
		}

		public Fact GetReadStream(TKey key, out Stream value)
		{
			var path = GetPath(key);
			return FileUtility.CreateReadStream(path, out value);
		}

		#endregion

		#region Write

		/// <summary>
		/// Creates the directory first. The modifying event fires even when the write then fails.
		/// </summary>
		public Fact SaveFile(TKey key, byte[] value, bool overwrite)
		{
			var url = GetUrl(key);
			FileUtility.CreateDirectory(url);
			var path = GetPath(url);
			NotifyEvents(fileModifyingEvents, key, path);
			var fact = FileUtility.WriteSafely(path, value, overwrite);
			if (fact)
				NotifyEvents(fileModifiedEvents, key, path);
			return fact;
		}

		public Fact SaveFile(TKey key, string value, bool overwrite)
		{
			var url = GetUrl(key);
			FileUtility.CreateDirectory(url);
			var path = GetPath(url);
			NotifyEvents(fileModifyingEvents, key, path);
			var fact = FileUtility.WriteSafely(path, value, overwrite);
			if (fact)
				NotifyEvents(fileModifiedEvents, key, path);
			return fact;
		}

		/// <summary>
		/// output stays null on failure, and no modified event is raised then.
		/// </summary>
		public Fact MoveFile(TKey key, string filePath, bool overwrite, out string output)
		{
			output = null;
			var url = GetUrl(key);
			FileUtility.CreateDirectory(url);
			var path = url.AsText(false, true, true, true, true, true);
			NotifyEvents(fileModifyingEvents, key, path);
			var fact = FileUtility.MoveFileSafely(filePath, path);
			if (!fact)
				return fact;
			output = path;
			NotifyEvents(fileModifiedEvents, key, path);
			return fact;
		}

		#endregion

		#region Misc Methods

		/// <summary>
		/// Appends to both lists without clearing them and returns the number of files found. Each
		/// key is built from the path relative to the root, with one leading separator stripped:
		/// root "/c" and file "/c/a.bin" give "a.bin".
		/// </summary>
		public int GetPaths(IList<TKey> keys, IList<string> paths, string pattern = "*")
		{
			rootDirectory.Refresh();
			if (!rootDirectory.Exists)
				return 0;
			var from = rootDirectoryPath.Length;
			var files = Directory.GetFiles(rootDirectoryPath, pattern, SearchOption.AllDirectories);
			var size = files.Length;
			for (var i = 0; i < size; i++)
			{
				var path = new TextPiece(files[i], from);
				switch (path[0])
				{
					case '/':
					case '\\':
						path = path.Skip(1);
						break;
				}
				var key = GetKey(path);
				keys.Add(key);
				paths.Add(path.text);
			}
			return size;
		}

		/// <summary>
		/// Returns false, without the modified event, when the delete fails.
		/// </summary>
		public bool Delete(TKey key)
		{
			var path = GetPath(key);
			NotifyEvents(fileModifyingEvents, key, path);
			var fact = FileUtility.DeleteFile(path);
			if (!fact)
				return false;
			NotifyEvents(fileModifiedEvents, key, path);
			return true;
		}

		#endregion

		#region Clean & Delete

		public virtual void Clean()
		{
		}

		/// <summary>
		/// Raises the delete-all event, then deletes the root recursively. Nothing happens if the
		/// root is already missing.
		/// </summary>
		public virtual void DeleteAll()
		{
			rootDirectory.Refresh();
			if (!rootDirectory.Exists)
				return;
			NotifyEvents(deleteingAllEvents);
			rootDirectory.Delete(true);
		}

		#endregion

		#region Keys & Paths

		public abstract AssetUrl GetUrl(TKey key);
		protected abstract TKey GetKey(TextPiece path);

		/// <summary>
		/// Returns null when the key maps to an empty url.
		/// </summary>
		public string GetPath(TKey key)
		{
			var url = GetUrl(key);
			return url.IsEmpty ? null : url.AsText(false, true, true, true, true, true);
		}

		public string GetPath(AssetUrl url)
		{
			return url.IsEmpty ? null : url.AsText(false, true, true, true, true, true);
		}

		#endregion

		#region Access & Modification Time

		/// <summary>
		/// Sets the file's last access time to the current UTC time.
		/// </summary>
		public Fact Touch(TKey key)
		{
			var path = GetPath(key);
			return FileUtility.SetLastAccessTimeUtc(path, DateTime.UtcNow);
		}

		#endregion 
		#region Helpers

		protected static AssetUrl PathToUrl(string path)
		{
			var result = AssetUrl.Parse(path);
			if (result.scheme == null)
				result.scheme = "file";
			return result;
		}

		#endregion
	}
}
