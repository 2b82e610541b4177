/*
 * Key enumerable that yields nothing and acts as its own enumerator. It holds no state, so the
 * shared Default instance can be returned to every caller, and Reset and Dispose do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
    public class PackEmptyEnumerable : IEnumerable<PackKey>, IEnumerator<PackKey>
    {
        public static PackEmptyEnumerable Default = new PackEmptyEnumerable();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this;
        }

        object IEnumerator.Current
        {
            // The non-generic Current is null, while the generic Current is a default PackKey.
            get { return null; }
        }

        public PackKey Current
        {
            get { return new PackKey(); }
        }

        #region IEnumerator<PackKey>

        public IEnumerator<PackKey> GetEnumerator()
        {
            return this;
        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {}

        public void Dispose()
        {}

        #endregion
    }
}
