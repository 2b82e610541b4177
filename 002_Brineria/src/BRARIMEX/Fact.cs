/*
 * Represents an outcome as an integer code, where 0 means success and any other value a fault,
 * optionally carrying an info object, a scope and caller data. Implicit conversions from int,
 * string, bool and exceptions let a method return plain values as a Fact, with strings and
 * exceptions mapped to code -1. Conversion to bool and the true/false operators let callers test a
 * Fact directly in conditions. Is and IsNot compare codes only, and ToString builds its text with
 * a writer from MemoryWriter.Get.
 */
namespace BRARIMEX
{
    public struct Fact
    {
        /// <summary>
        /// The default struct value: code 0 and no info.
        /// </summary>
        public static readonly Fact OK = new Fact();
        public static readonly Fact FAULT = new Fact(-1, "fault");

        private readonly object _info;
        public readonly int error;

        public Fact(int error)
        {
            _info = null;
            this.error = error;
        }

        public Fact(int error, string info)
        {
            _info = info;
            this.error = error;
        }

        private Fact(int error, object info)
        {
            _info = info;
            this.error = error;
        }

        /// <summary>
        /// A fact of a scope: the code, the error it stands for and the caller's data.
        /// </summary>
        public Fact(object scope, int errorCode, object error, object userData)
        {
            // The error object goes into the same info slot the other constructors fill, so Info,
            // IsException and Throwable all see it.
            _info = error;
            this.error = errorCode;
            this.scope = scope;
            this.userData = userData;
        }

        public Fact(int errorCode, object error, object userData)
            : this(null, errorCode, error, userData)
        {
        }

        public readonly object scope;
        public readonly object userData;

        public int errorCode
        {
            get { return error; }
        }

        public object Info
        {
            get { return _info; }
        }

        public bool Truth
        {
            get { return error == 0; }
        }

        public bool Faulty
        {
            get { return error != 0; }
        }

        /// <summary>
        /// Compares codes only, so faults built from different strings or exceptions match, since
        /// all of them carry -1.
        /// </summary>
        public bool Is(Fact other)
        {
            return error == other.error;
        }

        public bool IsNot(Fact other)
        {
            return error != other.error;
        }

        public bool LogError()
        {
            if (error == 0) return false;
            if (_info == null) System.Console.Error.WriteLine("ErrorCode: " + error);
            else System.Console.Error.WriteLine("ErrorCode: " + error + " :: " + Info);
            return true;
        }

        public override string ToString()
        {
            // A successful fact prints its info only when the info is a string, and the word truth
            // otherwise.
            if (error == 0) return _info as string ?? "truth";

            // For code 5 with info "disk" this builds "Error #5: disk".
            using (var writer = BRARIMEX.IO.MemoryWriter.Get())
            {
                writer.Write("Error #");
                writer.Write(error);

                if (_info != null)
                {
                    writer.Write(": ");
                    writer.Write(Info);
                }

                return writer.ToString();
            }
        }

        public static implicit operator Fact(System.Exception e)
        {
            return new Fact(-1, e);
        }

        public static implicit operator Fact(int error)
        {
            return new Fact(error);
        }

        public static implicit operator Fact(string error)
        {
            return new Fact(-1, error);
        }

        public static implicit operator Fact(bool success)
        {
            return success ? OK : FAULT;
        }
        
        public static bool operator true(Fact fact)
        {
            return fact.error == 0;
        }

        public static bool operator false(Fact fact)
        {
            return fact.error != 0;
        }

        public static implicit operator bool(Fact fact)
        {
            return fact.error == 0;
        }

        public static implicit operator string(Fact fact)
        {
            // Gives the info if it is a string, the info's ToString otherwise, and null when there
            // is no info; the code is not included.
            return fact._info != null ? fact._info as string ?? fact._info.ToString() : null;
        }

        public bool IsException()
        {
            return _info is System.Exception;
        }

        public bool IsException<T>() where T : System.Exception
        {
            return _info is T;
        }

        /// <summary>
        /// The text the fact carries as its user data.
        /// </summary>
        public string ErrorText
        {
            // Gives null whenever userData is not a string.
            get { return userData as string; }
        }

        public System.Exception Throwable
        {
            // An exception held as info is returned as is; any other info, null included, is
            // wrapped in a new FactException.
            get { return _info as System.Exception ?? new FactException(_info); }
        }
    }
}
