/*
 * Static file helpers that report outcomes as Fact values instead of throwing. Caught exceptions
 * are logged and handed back as the Fact, and precondition failures come back as ResourceError
 * codes. The WriteSafely overloads write into a sibling ".TMP" file through TemporaryFile, close
 * it, and pass it to MoveFileSafely. That method moves an existing target aside as ".BCK" and
 * restores it if putting the new file in place fails. The copy helpers borrow buffers from
 * FileUtils and return them in finally blocks. The out-error forms convert a Fact to a bool
 * through Settle.
 */
using System;
using System.IO;

using BRARIMEX;
using BRARIMEX.IO;

using UnityEngine;

namespace Brineria.ResourceSystem
{
    public static class FileUtility
    {
        public static Fact CreateDirectory(AssetUrl url)
        {
            try
            {
                var path = url.AsText(false, true, true, false, false, true);
                // An existing directory is reported as ERR_DIRECTORY_ALREADY_EXISTS rather than as
                // success, so a caller that only needs the directory to exist must accept that
                // code too.
                if (Directory.Exists(path))
                    return ResourceError.ERR_DIRECTORY_ALREADY_EXISTS;

                Directory.CreateDirectory(path);
                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
        }

        public static bool Exist(string path)
        {
            // Gives false for a null or empty path without touching the disk, and false for a
            // directory, since File.Exists only matches files.
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        public static Fact GetBytes(string path, out byte[] bytes)
        {
            if (string.IsNullOrEmpty(path))
            {
                bytes = null;
                return ResourceError.ERR_FILE_PATH_EMPTY;
            }

            // The path checks run before the read so common failures come back as ResourceError
            // codes; only exceptions from the read itself are logged, and bytes is null on every
            // failure.
            if (!File.Exists(path))
            {
                bytes = null;
                return ResourceError.ERR_FILE_NOT_EXIST;
            }

            try
            {
                bytes = File.ReadAllBytes(path);
                return true;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                bytes = null;
                return e;
            }
        }

        public static Fact GetText(string path, out string text)
        {
            if (string.IsNullOrEmpty(path))
            {
                text = null;
                return ResourceError.ERR_FILE_PATH_EMPTY;
            }

            if (!File.Exists(path))
            {
                text = null;
                return ResourceError.ERR_FILE_NOT_EXIST;
            }

            try
            {
                // File.ReadAllText honours a byte order mark and otherwise decodes as UTF-8.
                text = File.ReadAllText(path);
                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                text = null;
                return e;
            }
        }

        public static Fact Write(string path, global::BRARIMEX.ArrayRange<byte> bytes, bool overwrite)
        {
            Stream file;
            // CreateWriteStream truncates an existing target when overwrite is true and refuses it
            // otherwise. The bytes go straight into the target, with no temporary file as in
            // WriteSafely.
            var cacheFact = CreateWriteStream(path, overwrite, out file);
            if (cacheFact.Faulty)
                return cacheFact;

            // The using disposes the file stream whether or not the copy faults.
            using (file)
                return CopyBytes(bytes.array, bytes.offset, bytes.size, file);
        }

        public static Fact Write(string path, Stream stream, bool overwrite)
        {
            Stream file;
            var cacheFact = CreateWriteStream(path, overwrite, out file);
            if (cacheFact.Faulty)
                return cacheFact;

            // Copies from the input's current position to its end; the input stream is neither
            // rewound nor disposed here.
            using (file)
                return CopyStream(stream, file);
        }

        [Obsolete]
        public static Fact WriteASCII(string path, BRARIMEX.ArrayRange<char> chars, bool overwrite)
        {
            Stream stream;
            var cacheFact = CreateWriteStream(path, overwrite, out stream);
            if (cacheFact.Faulty)
                return cacheFact;

            try
            {
                CopyASCII(chars.array, chars.offset, chars.size, stream);
                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
            finally
            {
                // The stream opened above is disposed here on every path, including when the copy
                // throws.
                stream.Dispose();
            }
        }

        public static Fact WriteSafely(string path, Stream value, bool overwrite)
        {
            if (string.IsNullOrEmpty(path))
                return ResourceError.ERR_FILE_PATH_EMPTY;

            // Reading Length requires a stream that can report its length, and an empty stream is
            // refused before any file is created.
            if (value == null || value.Length < 1)
                return ResourceError.ERR_FILE_CONTETNS_EMPTY;

            TemporaryFile file;
            var cacheFact = TemporaryFile.CreateWrite(path, overwrite, out file);
            if (cacheFact.Faulty)
                return cacheFact;

            try
            {
                int bytes;
                cacheFact = CopyStream(value, file.stream, out bytes);
                // A copy that read no bytes also returns here with the copy's own result, so the
                // target is left as it was and finally deletes the temporary file.
                if (cacheFact.Faulty || bytes < 1)
                    return cacheFact;

                // Closing releases the temporary file's handle before the move and nulls its
                // stream. The Dispose in finally then only deletes the temporary file if the move
                // left it behind.
                file.Close();
                return MoveFileSafely(file.path, path);
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
            finally
            {
                file.Dispose();
            }
        }

        public static Fact WriteSafely(string path, byte[] value, bool overwrite)
        {
            if (string.IsNullOrEmpty(path))
                return ResourceError.ERR_FILE_PATH_EMPTY;

            if (value == null || value.Length < 1)
                return ResourceError.ERR_FILE_CONTETNS_EMPTY;

            TemporaryFile file;
            var cacheFact = TemporaryFile.CreateWrite(path, overwrite, out file);
            if (cacheFact.Faulty)
                return cacheFact;

            try
            {
                // A failed copy returns before the temporary file is moved, and finally then
                // removes it.
                cacheFact = CopyBytes(value, 0, value.Length, file.stream);
                if (cacheFact.Faulty)
                    return cacheFact;
                file.Close();
                return MoveFileSafely(file.path, path);
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
            finally
            {
                file.Dispose();
            }
        }

        /// <summary>
        /// The out forms hand back the fault as error (null on success) and report success.
        /// </summary>
        public static bool WriteSafely(string path, string value, bool overwrite, out object error)
        {
            return Settle(WriteSafely(path, value, overwrite), out error);
        }

        public static bool WriteSafely(string path, byte[] value, bool overwrite, out object error)
        {
            return Settle(WriteSafely(path, value, overwrite), out error);
        }

        public static bool WriteSafely(string path, Stream value, bool overwrite, out object error)
        {
            return Settle(WriteSafely(path, value, overwrite), out error);
        }

        public static bool CopyFileSafely(string x, string y, bool overwrite, out object error)
        {
            return Settle(CopyFileSafely(x, y, overwrite), out error);
        }

        public static bool MoveFileSafely(string x, string y, out object error)
        {
            return Settle(MoveFileSafely(x, y), out error);
        }

        private static bool Settle(Fact fact, out object error)
        {
            // The Fact is boxed into error only when faulty, so success gives true with a null
            // error.
            error = fact.Faulty ? (object)fact : null;
            return fact.Truth;
        }

        public static Fact WriteSafely(string path, string value, bool overwrite)
        {
            if (string.IsNullOrEmpty(path))
                return ResourceError.ERR_FILE_PATH_EMPTY;

            if (string.IsNullOrEmpty(value))
                return ResourceError.ERR_FILE_CONTETNS_EMPTY;

            TemporaryFile file;
            var cacheFact = TemporaryFile.CreateWrite(path, overwrite, out file);
            if (cacheFact.Faulty)
                return cacheFact;

            var charBuffer = FileUtils.GetCharBuffer();
            var byteBuffer = FileUtils.GetByteBuffer();
            try
            {
                var x = 0;
                var y = value.Length;
                while (x < y)
                {
                    // With a capacity of 4, a 10-char string is written in chunks of 4, 4 and 2.
                    // If the char at index 3 is a high surrogate, the first chunk shrinks to 3 and
                    // the next starts with that surrogate.
                    var z = y - x;
                    if (z > FileUtils.CHAR_BUFFER_CAPACITY)
                        z = FileUtils.CHAR_BUFFER_CAPACITY;
                    // Keeps a surrogate pair together in one chunk.
                    if (z < y - x && char.IsHighSurrogate(value[x + z - 1]))
                        z--;

                    value.CopyTo(x, charBuffer, 0, z);
                    // Encoding.UTF8.GetBytes writes no byte order mark. Because each chunk ends on
                    // a whole character, encoding the chunks one by one gives the same bytes as
                    // encoding the whole string.
                    var size = System.Text.Encoding.UTF8.GetBytes(charBuffer, 0, z, byteBuffer, 0);
                    file.stream.Write(byteBuffer, 0, size);
                    file.stream.Flush();

                    x += z;
                }

                file.Close();
                return MoveFileSafely(file.path, path);
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
            finally
            {
                // Both pooled buffers go back to FileUtils even when encoding or writing throws.
                FileUtils.ReturnBuffer(ref charBuffer);
                FileUtils.ReturnBuffer(ref byteBuffer);
                file.Dispose();
            }
        }

        public static Fact MoveFileSafely(string x, string y)
        {
            // Stage marker read by the catch. 1 means moving y aside, 2 means moving x into place,
            // and 3 means deleting a backup.
            int u = 0;
            string temporaryPath = null;
            try
            {
                if (File.Exists(y))
                {
                    temporaryPath = y + ".BCK";
                    u = 3;
                    // A stale backup is removed first because File.Move throws when its
                    // destination already exists.
                    if (File.Exists(temporaryPath))
                        File.Delete(temporaryPath);

                    u = 1;
                    File.Move(y, temporaryPath);

                    // If this move fails the old file is only in the backup, and the catch then
                    // moves that backup back into place.
                    u = 2;
                    File.Move(x, y);

                    u = 3;
                    // If this delete throws, the new file is already at y, but the exception is
                    // still returned as the result.
                    File.Delete(temporaryPath);
                }
                else
                {
                    u = 2;
                    File.Move(x, y);
                }

                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                // Stage 3 failures fall through with nothing undone.
                switch (u)
                {
                    case 1:
                        // Moving y aside failed, so any file at the backup path is removed, and y
                        // stays where it was.
                        if(temporaryPath!=null)
                            DeleteFile(temporaryPath);
                        break;
                    case 2:
                        // Restoring is skipped when something is already at y, and a failure while
                        // restoring is only logged; the original exception is what the method
                        // returns.
                        if (temporaryPath != null && File.Exists(temporaryPath) && !File.Exists(y))
                        {
                            try
                            {
                                File.Move(temporaryPath, y);
                            }
                            catch (Exception r)
                            {
                                ResourceLog.Exception(r);
                            }
                        }
                        break;
                }

                return e;
            }
        }

        public static Fact CopyFileSafely(string x, string y, bool overwrite)
        {
            try
            {
                // Copies straight onto y with no temporary or backup file. Without overwrite, an
                // existing y makes File.Copy throw, which is logged and returned.
                File.Copy(x, y, overwrite);
                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
        }

        public static Fact CopyBytes(ArrayRange<byte> input, Stream output)
        {
            return CopyBytes(input.array, input.offset, input.size, output);
        }

        public static Fact CopyBytes(byte[] bytes, int offset, int size, Stream output)
        {
            try
            {
                // A single Write of size bytes starting at offset; the output is neither flushed
                // nor disposed here.
                output.Write(bytes, offset, size);
                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
        }

        [Obsolete]
        public static Fact CopyASCII(ArrayRange<char> input, Stream output)
        {
            return CopyASCII(input.array, input.offset, input.size, output);
        }

        [Obsolete]
        public static Fact CopyASCII(char[] input, int offset, int size, Stream output)
        {
            byte[] buffer = FileUtils.GetByteBuffer();
            try
            {
                var limit = offset + size;
                while (offset < limit)
                {
                    int x = limit - offset;

                    if (x > FileUtils.BYTE_BUFFER_CAPACITY)
                        x = FileUtils.BYTE_BUFFER_CAPACITY;

                    for (var i = 0; i < x; i++)
                        buffer[i] = (byte)input[offset + i];

                    output.Write(buffer, 0, x);
                    offset += x;
                }

                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
            finally
            {
                FileUtils.ReturnBuffer(ref buffer);
            }
        }

        public static Fact CopyStream(Stream input, Stream output, out int total)
        {
            total = 0;
            byte[] buffer = FileUtils.GetByteBuffer();
            try
            {
                // Reads until Read returns 0, so the input is consumed from its current position
                // to its end. total grows before each write, so after an exception it holds the
                // bytes read so far.
                int c = input.Read(buffer, 0, FileUtils.BYTE_BUFFER_CAPACITY);
                while (c > 0)
                {
                    total += c;
                    output.Write(buffer, 0, c);
                    c = input.Read(buffer, 0, FileUtils.BYTE_BUFFER_CAPACITY);
                }

                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
            finally
            {
                FileUtils.ReturnBuffer(ref buffer);
            }
        }

        public static Fact CopyStream(Stream input, Stream output)
        {
            byte[] buffer = FileUtils.GetByteBuffer();
            try
            {
                int c = input.Read(buffer, 0, FileUtils.BYTE_BUFFER_CAPACITY);
                while (c > 0)
                {
                    output.Write(buffer, 0, c);
                    c = input.Read(buffer, 0, FileUtils.BYTE_BUFFER_CAPACITY);
                }

                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
            finally
            {
                FileUtils.ReturnBuffer(ref buffer);
            }
        }

        [Obsolete]
        public static Fact CopyStream(StreamReader input, Stream output)
        {
            var charBuffer = FileUtils.GetCharBuffer();
            var byteBuffer = FileUtils.GetByteBuffer();
            try
            {
                int c = input.Read(charBuffer, 0, FileUtils.CHAR_BUFFER_CAPACITY);
                while (c > 0)
                {
                    // Copies each char's raw UTF-16 bytes, two per char in the machine's byte
                    // order, instead of re-encoding them. The output is therefore UTF-16 whatever
                    // the reader's source encoding was.
                    Buffer.BlockCopy(charBuffer, 0, byteBuffer, 0, c * 2);
                    output.Write(byteBuffer, 0, c * 2);
                    c = input.Read(charBuffer, 0, FileUtils.CHAR_BUFFER_CAPACITY);
                }

                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
            finally
            {
                FileUtils.ReturnBuffer(ref charBuffer);
                FileUtils.ReturnBuffer(ref byteBuffer);
            }
        }

        public static Fact CopyStream(StreamReader input, StreamWriter output)
        {
            var charBuffer = FileUtils.GetCharBuffer();
            try
            {
                int c;
                while ((c = input.Read(charBuffer, 0, FileUtils.CHAR_BUFFER_CAPACITY)) > 0)
                    output.Write(charBuffer, 0, c);

                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
            finally
            {
                FileUtils.ReturnBuffer(ref charBuffer);
            }
        }

        public static Fact CreateReadStream(string path, out Stream stream)
        {
            stream = null;
            if (string.IsNullOrEmpty(path))
                return ResourceError.ERR_FILE_PATH_EMPTY;

            if (!File.Exists(path))
                return ResourceError.ERR_FILE_NOT_EXIST;

            try
            {
                // FileShare.ReadWrite lets other handles keep reading and writing the file while
                // this stream is open.
                stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, FileUtils.BYTE_BUFFER_CAPACITY, false);
                return Fact.OK;
            }
            catch (Exception e)
            {
                // Unlike the other helpers, this failure is logged through Debug.LogException and
                // returned as plain false rather than as the exception.
                Debug.LogException(e);
                stream = null;
                return false;
            }
        }

        public static Fact CreateWriteStream(string path, bool overwrite, out Stream stream)
        {
            stream = null;
            if (string.IsNullOrEmpty(path))
                return ResourceError.ERR_FILE_PATH_EMPTY;

            if (!overwrite && File.Exists(path))
                return ResourceError.ERR_FILE_ALREADY_EXISTS;

            try
            {
                // FileMode.Create truncates an existing file, and FileShare.Read lets others read
                // it but not write while it is open.
                stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, FileUtils.BYTE_BUFFER_CAPACITY, false);
                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                stream = null;
                return e;
            }
        }

        public static Fact CreateReadWriteStream(string path, bool overwrite, out Stream stream)
        {
            stream = null;
            if (string.IsNullOrEmpty(path))
                return ResourceError.ERR_FILE_PATH_EMPTY;

            if (!overwrite && File.Exists(path))
                return ResourceError.ERR_FILE_ALREADY_EXISTS;

            try
            {
                // OpenOrCreate keeps existing content, so writing fewer bytes than the old file
                // held leaves its old tail in place unless the caller sets the length.
                stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read, FileUtils.BYTE_BUFFER_CAPACITY, false);
                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                stream = null;
                return e;
            }
        }

        public static Fact SetLastAccessTimeUtc(string path, DateTime accessTime)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                    return ResourceError.ERR_FILE_PATH_EMPTY;

                if (!File.Exists(path))
                    return ResourceError.ERR_FILE_NOT_EXIST;

                File.SetLastAccessTimeUtc(path, accessTime);
                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
        }

        public static Fact GetLastAccessTimeUtc(string path, out DateTime accessTime)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    // accessTime is default(DateTime) on each failure path, so callers must check
                    // the Fact before using it.
                    accessTime = default(DateTime);
                    return ResourceError.ERR_FILE_PATH_EMPTY;
                }

                if (!File.Exists(path))
                {
                    accessTime = default(DateTime);
                    return ResourceError.ERR_FILE_NOT_EXIST;
                }

                accessTime = File.GetLastAccessTimeUtc(path);
                return Fact.OK;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                accessTime = default(DateTime);
                return e;
            }
        }

        public static string PathCombine(string x, string y)
        {
            if (x == null)
                return y;

            if (y == null)
                return x;

            // A null part is dropped, and '/' is inserted only when x does not already end with
            // one; y's leading slash is not checked. ("a", "b") and ("a/", "b") both give "a/b",
            // while an empty x is not null, so ("", "b") gives "/b".
            return x.EndsWith("/") ? x + y : x + "/" + y;
        }

        public static string PathCombine(string x, string y, string z)
        {
            if (x == null)
            {
                if (y == null)
                    return z;

                if (z == null)
                    return y;

                return y.EndsWith("/") ? y + z : y + "/" + z;
            }
            if (y == null)
            {
                if (z == null)
                    return x;

                return x.EndsWith("/") ? x + z : x + "/" + z;
            }
            if (z == null)
                return x.EndsWith("/") ? x + y : x + "/" + y;

            // With all three parts present, a pooled MemoryWriter builds the result under the same
            // slash rule, so ("a", "b/", "c") gives "a/b/c".
            using (var memory = MemoryWriter.Get())
            {
                memory.Write(x);

                if (!x.EndsWith("/"))
                    memory.Write('/');

                memory.Write(y);

                if (!y.EndsWith("/"))
                    memory.Write('/');

                memory.Write(z);

                return memory.ToString();
            }
        }

        public static string GetPath(string directory, string file, string extension)
        {
            if (directory == null)
            {
                if (file == null)
                    return extension;

                if (extension == null)
                    return file;

                return file + '.' + extension;
            }
            if (file == null)
            {
                if (extension == null)
                    return directory;

                // Unlike PathCombine, '/' and '.' are added without checking the parts. ("dir",
                // "name", "txt") gives "dir/name.txt", a null file gives "dir/.txt", and a null
                // extension gives "dir/name".
                return directory + ("/." + extension);
            }
            if (extension == null)
                return directory + ('/' + file);

            using (var memory = MemoryWriter.Get())
            {
                memory.Write(directory);
                memory.Write('/');
                memory.Write(file);
                memory.Write('.');
                memory.Write(extension);
                return memory.ToString();
            }
        }

        public static Fact DeleteFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return ResourceError.ERR_FILE_PATH_EMPTY;

            // A missing file is reported as ERR_FILE_NOT_EXIST, not as success; MoveFileSafely's
            // cleanup ignores this result.
            if (!File.Exists(path))
                return ResourceError.ERR_FILE_NOT_EXIST;

            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                ResourceLog.Exception(e);
                return e;
            }
        }

        #region Implementation

        /// <summary>
        /// Pairs a write stream on basePath + ".TMP" with its path. Because it is a struct, Close
        /// and Dispose must be called on the same variable that CreateWrite filled.
        /// </summary>
        private struct TemporaryFile
        {
            public string path;
            public Stream stream;

            public static Fact CreateWrite(string basePath, bool overwrite, out TemporaryFile file)
            {
                if (string.IsNullOrEmpty(basePath))
                {
                    file = default(TemporaryFile);
                    return ResourceError.ERR_FILE_PATH_EMPTY;
                }

                if (!overwrite && File.Exists(basePath))
                {
                    file = default(TemporaryFile);
                    return ResourceError.ERR_FILE_ALREADY_EXISTS;
                }

                file.path = basePath + ".TMP";
                // A leftover .TMP file is refused only without overwrite. With overwrite it is
                // reopened and truncated, since CreateWriteStream is called with overwrite true.
                if (!overwrite && File.Exists(file.path))
                {
                    file = default(TemporaryFile);
                    return ResourceError.ERR_FILE_TMP_ALREADY_EXISTS;
                }

                var cacheFact = CreateWriteStream(file.path, true, out file.stream);
                if (cacheFact.Faulty)
                    file = default(TemporaryFile);

                return cacheFact;
            }

            public void Close()
            {
                if (stream == null)
                    return;

                stream.Dispose();
                stream = null;
            }

            public void Dispose()
            {
                // Deletes the temporary file if it is still there, which after a successful move
                // it is not. Exceptions are logged and swallowed, so the callers' finally blocks
                // do not throw from here.
                try
                {
                    if (stream != null)
                        stream.Dispose();

                    if (path != null && File.Exists(path))
                        File.Delete(path);

                    path = null;
                    stream = null;
                }
                catch (Exception e)
                {
                    ResourceLog.Exception(e);
                }
            }
        }

        #endregion
    }
}
