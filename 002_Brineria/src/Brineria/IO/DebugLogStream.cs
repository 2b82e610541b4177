/*
 * Write-only stream that collects UTF-8 text and sends it to the Unity console on Flush, at log,
 * warning or error level according to its type. Info, Warning and Error are shared instances, so
 * all writers using one share its buffer until the next Flush.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace Brineria.IO
{
    public class DebugLogStream : Stream
    {
        public static readonly DebugLogStream Info = new DebugLogStream(0);
        public static readonly DebugLogStream Warning = new DebugLogStream(1);
        public static readonly DebugLogStream Error = new DebugLogStream(2);

        protected readonly int type;
        protected readonly StringBuilder builder;



        public DebugLogStream(int type)
        {
            this.type = type;
            builder = new StringBuilder();
        }



        public override void Write(byte[] buffer, int offset, int count)
        {
            builder.Append(Encoding.UTF8.GetChars(buffer, offset, count));
        }

        public override void Flush()
        {
            var message = builder.ToString();

            // Type 1 logs a warning, 2 an error, and any other value a plain log.
            switch (type) {
                case 1:
                    Debug.LogWarning(message);
                    break;
                case 2:
                    Debug.LogError(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }

            // Clears the buffer after logging; a Flush with nothing written still logs an empty
            // message.
            builder.Length = 0;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return 0;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return 0;
        }

        public override void SetLength(long value)
        {
            // Truncates the buffered text; a larger value pads it with '\0' characters.
            builder.Length = (int)value;
        }

        public override bool CanRead {
            get { return false; }
        }

        public override bool CanSeek {
            get { return false; }
        }

        public override bool CanWrite {
            get { return true; }
        }

        public override long Length {
            // Counts buffered characters, not bytes.
            get { return builder.Length; }
        }

        public override long Position {
            get {
                return builder.Length;
            }
            // Assignments are ignored.
            set {
            }
        }
    }
}
