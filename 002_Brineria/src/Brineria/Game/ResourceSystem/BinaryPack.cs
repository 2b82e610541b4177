/*
 * Reads a packed archive from a seekable stream: a four-byte marker, a file count, then for each
 * file a name, a size and an absolute offset, with integers stored little-endian and names stored
 * one byte per char. Initialize checks the marker and fills the files table from the headers.
 * Lookups then seek the shared stream to an entry's offset and read its bytes, while FetchManifest
 * reads through a reused window stream. Free, called by Initialize and Dispose, clears the table
 * and releases the stream.
 */
using Brineria.ResourceSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;

namespace Brineria.Game.ResourceSystem
{
	public class BinaryPack : TinyDisposableObject
	{
		public struct Header
		{
			public string filename;

			public int size;

			public int offset;
		}

		/// <summary>
		/// Location of one file inside the pack; offset counts from the stream start, since lookups
		/// seek with SeekOrigin.Begin.
		/// </summary>
		public struct Entry
		{
			public int size;

			public int offset;

			public Entry(int size, int offset)
			{
				this.size = size;
				this.offset = offset;
			}
		}

		/// <summary>
		/// Read-only view of the byte range [offset, offset + size) of another stream. It keeps no
		/// position of its own and reads at the underlying stream's position, so Position is
		/// absolute and any other read on that stream moves it too.
		/// </summary>
		protected class PartOfFileStream : Stream
		{
			private Stream _stream;

			private int _offset;

			private int _size;

			public override bool CanRead
			{
				get
				{
					return true;
				}
			}

			public override bool CanSeek
			{
				get
				{
					return false;
				}
			}

			public override bool CanWrite
			{
				get
				{
					return false;
				}
			}

			public override long Length
			{
				get
				{
					return _size;
				}
			}

			public override long Position
			{
				get
				{
					return _stream.Position;
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			/// <summary>
			/// Seeks the underlying stream to the window start, so that stream must support
			/// seeking; the view can be initialized again after Free.
			/// </summary>
			public void Init(Stream stream, int offset, int size)
			{
				_stream = stream;
				_offset = offset;
				_size = size;
				stream.Seek(offset, SeekOrigin.Begin);
			}

			public void Free()
			{
				_stream = null;
				_offset = 0;
				_size = 0;
			}

			/// <summary>
			/// Disposing only clears the fields and leaves the underlying stream open, so the pack
			/// can keep reading it and re-initialize this view later.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				Free();
			}

			/// <summary>
			/// Clamps the read to the window end. Example: offset 100, size 50, position 140 and
			/// count 20 give end 150 and readEnd 160, so count drops to 10; at position 150 or
			/// later it returns 0, meaning end of data.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count)
			{
				int end = _offset + _size;
				long position = _stream.Position;
				if (position >= end)
				{
					return 0;
				}
				long readEnd = position + count;
				if (readEnd > end)
				{
					count = (int)(end - position);
				}
				return _stream.Read(buffer, offset, count);
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				throw new NotSupportedException();
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				throw new NotSupportedException();
			}

			public override void SetLength(long value)
			{
				throw new NotSupportedException();
			}

			public override void Flush()
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Value the first four bytes of a pack must decode to; Initialize compares against the
		/// same literal.
		/// </summary>
		private const int SENTINEL = 1447450740;

		/// <summary>
		/// Scratch stack for header parsing: PushBytes fills it and GetInt32 and GetText drain it
		/// from the end.
		/// </summary>
		protected readonly DynamicArray<byte> bytes;

		/// <summary>
		/// Set when the marker does not match; the files table then stays empty, so every lookup
		/// fails.
		/// </summary>
		protected bool broken;

		protected Stream stream;

		protected Manifest manifest;

		protected PartOfFileStream partOfFile;

		/// <summary>
		/// A name that appears twice in the headers keeps only its last entry.
		/// </summary>
		public readonly Dictionary<AssetUri, Entry> files;

		/// <summary>
		/// When false, Free drops the stream reference without disposing it, leaving ownership with
		/// the caller.
		/// </summary>
		public bool canDisposeStream = true;

		public bool Broken
		{
			get
			{
				return broken;
			}
		}

		public bool HasStream
		{
			get
			{
				return stream != null;
			}
		}

		public BinaryPack()
		{
			bytes = new DynamicArray<byte>();
			files = new Dictionary<AssetUri, Entry>(AssetUriEquality.Default);
		}

		public BinaryPack(Stream binary)
			: this()
		{
			Initialize(binary);
		}

		public BinaryPack(byte[] binary)
			: this()
		{
			Initialize(binary);
		}

		public void Initialize(byte[] binary)
		{
			Initialize(new MemoryStream(binary));
		}

		/// <summary>
		/// Free runs first, so a previous stream is released and its entries do not mix with the
		/// new ones. A null stream leaves an empty pack that is not marked broken.
		/// </summary>
		public void Initialize(Stream binary)
		{
			Free();
			stream = binary;
			if (!(stream == null))
			{
				stream.Seek(0L, SeekOrigin.Begin);
				int int32 = GetInt32();
				if (int32 != 1447450740)
				{
					broken = true;
				}
				else
				{
					ParseHeaders();
				}
			}
		}

		/// <summary>
		/// Parses the manifest once and caches it, including the empty Manifest kept when no
		/// manifest.xml entry without a directory exists; Free discards the cache.
		/// </summary>
		public Manifest FetchManifest()
		{
			if (manifest != null)
			{
				return manifest;
			}
			manifest = new Manifest();
			Entry value;
			if (files.TryGetValue(new AssetUri((string)null, "manifest", "xml"), out value))
			{
				using (UsePartOfFile(value.offset, value.size))
				{
					ManifestXml.Default.Deserialize(manifest, partOfFile);
				}
			}
			return manifest;
		}

		/// <summary>
		/// Writes every entry under the output folder and creates each entry's directory. Entries
		/// whose full path does not start with the folder root, for example names whose .. segments
		/// climb out of it, are skipped.
		/// </summary>
		public void Unpack(string output)
		{
			string root = GetFolderRoot(output);
			using (DynamicArray<byte> dynamicArray = DynamicArray<byte>.Get())
			{
				using (Dictionary<AssetUri, Entry>.Enumerator enumerator = files.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						AssetUri key = enumerator.Current.Key;
						AssetUri uri = key;
						uri.directory = FileUtility.PathCombine(output, uri.directory);
						if (!Path.GetFullPath((string)uri).StartsWith(root, StringComparison.Ordinal))
						{
							continue;
						}
						string directory = uri.AsText(true, false, false);
						if (!Directory.Exists(directory))
						{
							Directory.CreateDirectory(directory);
						}
						// One pooled buffer serves every entry, so its size is reset before each
						// file is read into it.
						dynamicArray.size = 0;
						GetFile(key, dynamicArray);
						FileUtility.Write((string)uri, dynamicArray, false);
					}
				}
			}
		}

		/// <summary>
		/// Null or empty means the current directory. A trailing separator is added so the prefix
		/// test in Unpack matches whole folders: root /data/out/ does not match
		/// /data/outside/a.txt.
		/// </summary>
		private static string GetFolderRoot(string folder)
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			return root;
		}

		public bool HasFile(AssetUri name)
		{
			return files.ContainsKey(name);
		}

		public byte[] GetFile(AssetUri name)
		{
			using (DynamicArray<byte> dynamicArray = DynamicArray<byte>.Get())
			{
				if (!GetFile(name, dynamicArray))
				{
					return null;
				}
				return dynamicArray.ToArray();
			}
		}

		public string GetText(AssetUri name)
		{
			using (DynamicArray<byte> dynamicArray = DynamicArray<byte>.Get())
			{
				if (GetFile(name, dynamicArray))
				{
					return Encoding.UTF8.GetString(dynamicArray.array, 0, dynamicArray.size);
				}
			}
			return null;
		}

		public bool GetFile(AssetUri name, out byte[] value)
		{
			using (DynamicArray<byte> dynamicArray = DynamicArray<byte>.Get())
			{
				if (GetFile(name, dynamicArray))
				{
					value = dynamicArray.ToArray();
					return true;
				}
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Returns false and leaves the buffer untouched for an unknown name. Otherwise it grows
		/// the array to hold the entry, seeks to the offset and makes one Read of the entry size.
		/// Size grows by the count that Read returns, which a stream may make smaller than
		/// requested.
		/// </summary>
		public bool GetFile(AssetUri name, DynamicArray<byte> buffer)
		{
			Entry value;
			if (!files.TryGetValue(name, out value))
			{
				return false;
			}
			ArrayTools.GrowPow2(ref buffer.array, buffer.size, buffer.size + value.size);
			stream.Seek(value.offset, SeekOrigin.Begin);
			buffer.size += stream.Read(buffer.array, 0, value.size);
			return true;
		}

		/// <summary>
		/// Adds every entry whose name starts with value, ignoring case; results are appended to,
		/// not cleared, and follow dictionary order.
		/// </summary>
		public void GetFilesStartsWith(string value, ICollection<AssetUri> results)
		{
			using (MemoryWriter memoryWriter = MemoryWriter.Get())
			{
				memoryWriter.Write(value);
				using (Dictionary<AssetUri, Entry>.Enumerator enumerator = files.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						AssetUri key = enumerator.Current.Key;
						if (key.StartsWith(memoryWriter, StringComparison.OrdinalIgnoreCase))
						{
							results.Add(key);
						}
					}
				}
			}
		}

		public void GetFilesStartsWith(ArrayRange<char> value, ICollection<AssetUri> results)
		{
			using (Dictionary<AssetUri, Entry>.Enumerator enumerator = files.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					AssetUri key = enumerator.Current.Key;
					if (key.StartsWith(value, StringComparison.OrdinalIgnoreCase))
					{
						results.Add(key);
					}
				}
			}
		}

		public void GetFilesStartsWith(AssetUri value, ICollection<AssetUri> results)
		{
			using (MemoryWriter memoryWriter = MemoryWriter.Get())
			{
				value.WriteTo(memoryWriter, true, true, true);
				using (Dictionary<AssetUri, Entry>.Enumerator enumerator = files.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						AssetUri key = enumerator.Current.Key;
						if (key.StartsWith(memoryWriter, StringComparison.OrdinalIgnoreCase))
						{
							results.Add(key);
						}
					}
				}
			}
		}

		public void Free()
		{
			broken = false;
			manifest = null;
			files.Clear();
			if (!(stream == null))
			{
				if (canDisposeStream)
				{
					stream.Dispose();
				}
				stream = null;
			}
		}

		/// <summary>
		/// Expects the stream just past the marker; each record is a name, then a size, then an
		/// offset.
		/// </summary>
		protected void ParseHeaders()
		{
			int count = GetInt32();
			for (int i = 0; i < count; i++)
			{
				Header header = default(Header);
				header.filename = GetText();
				header.size = GetInt32();
				header.offset = GetInt32();
				Entry value = default(Entry);
				value.size = header.size;
				value.offset = header.offset;
				files[AssetUri.Parse(header.filename)] = value;
			}
		}

		/// <summary>
		/// Reads up to four bytes and rebuilds them little-endian. With bytes 01 02 03 04 read, i
		/// runs from 3 down to 0, popping 04 into bits 24, 03 into 16, 02 into 8 and 01 into 0,
		/// which gives 0x04030201. A short read combines fewer bytes.
		/// </summary>
		protected int GetInt32()
		{
			int result = 0;
			for (int i = PushBytes(4) - 1; i >= 0; i--)
			{
				result |= bytes.array[--bytes.size] << (i * 8 & 0x1F);
			}
			return result;
		}

		/// <summary>
		/// A zero length gives null. Bytes are popped from the end into chars from the last index
		/// back, so their order is kept, and each byte becomes one char with no UTF-8 decoding.
		/// </summary>
		protected string GetText()
		{
			int length = GetInt32();
			if (length == 0)
			{
				return null;
			}
			PushBytes(length);
			using (DynamicArray<char> dynamicArray = DynamicArray<char>.Get())
			{
				ArrayTools.GrowPow2(ref dynamicArray.array, dynamicArray.size, length);
				byte[] array = bytes.array;
				char[] chars = dynamicArray.array;
				for (int i = length - 1; i >= 0; i--)
				{
					chars[i] = (char)array[--bytes.size];
				}
				return new string(dynamicArray.array, 0, length);
			}
		}

		/// <summary>
		/// Returns the count actually read, which GetInt32 uses as its loop bound.
		/// </summary>
		protected int PushBytes(int size)
		{
			ArrayTools.GrowPow2(ref bytes.array, bytes.size, bytes.size + size);
			int read = stream.Read(bytes.array, 0, size);
			bytes.size += read;
			return read;
		}

		public void WriteCSV(string output, string separator = ";")
		{
			using (MemoryWriter memoryWriter = MemoryWriter.Get())
			{
				WriteCSV(memoryWriter, separator);
				FileUtility.WriteASCII(output, memoryWriter, true);
			}
		}

		/// <summary>
		/// Writes a header row (name, offset, size), then one row per entry; each row ends with a
		/// separator before the newline.
		/// </summary>
		public void WriteCSV(ITextWriter writer, string separator = ";")
		{
			writer.Write("name");
			writer.Write(separator);
			writer.Write("offset");
			writer.Write(separator);
			writer.Write("size");
			writer.Write(separator);
			writer.WriteLine();
			using (Dictionary<AssetUri, Entry>.Enumerator enumerator = files.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<AssetUri, Entry> current = enumerator.Current;
					AssetUri key = current.Key;
					Entry value = current.Value;
					key.WriteTo(writer, true, true, true);
					writer.Write(separator);
					writer.Write(value.offset);
					writer.Write(separator);
					writer.Write(value.size);
					writer.Write(separator);
					writer.WriteLine();
				}
			}
		}

		/// <summary>
		/// A single window instance is kept and re-initialized on each call, so only one window can
		/// be in use at a time.
		/// </summary>
		protected PartOfFileStream UsePartOfFile(int offset, int size)
		{
			if (partOfFile == null)
			{
				partOfFile = new PartOfFileStream();
			}
			partOfFile.Init(stream, offset, size);
			return partOfFile;
		}

		public override string ToString()
		{
			TextArrayWriter textArrayWriter = TextArrayWriter.Create();
			textArrayWriter.Write("BinaryPack");
			if (broken)
			{
				textArrayWriter.Write(" (broken)");
			}
			else
			{
				textArrayWriter.Write(string.Format(" [{0}]:", files.Count));
			}
			textArrayWriter.WriteLine();
			using (Dictionary<AssetUri, Entry>.Enumerator enumerator = files.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<AssetUri, Entry> current = enumerator.Current;
					textArrayWriter.Write('\'');
					textArrayWriter.Write(current.Key.AsText(true, true, true));
					textArrayWriter.Write("', size: ");
					textArrayWriter.Write(current.Value.size);
					textArrayWriter.Write(", offset: ");
					textArrayWriter.Write(current.Value.offset);
					textArrayWriter.Write(',');
					textArrayWriter.WriteLine();
				}
			}
			return textArrayWriter.AsText(true);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			Free();
		}
	}
}
