/*
 * Splits a path into '/'-separated segments without building substrings, stopping at the first '?'
 * so a query string is never tokenized. Each segment comes back as a RoutePartKey made of the
 * path, a start index and a length. Count and the indexer both skip one leading '/'. The struct
 * enumerator walks the same segments in order for foreach. A null path behaves as one with no
 * segments.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brineria.MVCS.Routing
{
    public struct PathTokenizer
    {
        /// <summary>
        /// Index of the first '?', or the path length when there is none; -1 for a null path.
        /// </summary>
        readonly int _eof;
        readonly string _path;
        /// <summary>
        /// Cached segment count; -1 means not computed yet.
        /// </summary>
        int _count;

        public PathTokenizer(string path)
        {
            this._path = path;
            this._count = -1;
            if (path != null)
            {
                this._eof = path.IndexOf('?');
                if (this._eof < 0) this._eof = path.Length;
            }
            else
            {
                this._eof = -1;
            }
        }

        public int Count
        {
            get
            {
                // The cache is written into the struct value the getter runs on, so a copy taken
                // earlier, or one read through a readonly field, counts again.
                if (this._count != -1)
                    return this._count;

                if (this._eof <= 0)
                {
                    this._count = 0;
                    return this._count;
                }
                if (this._eof == 1 && this._path[0] == '/')
                {
                    this._count = 0;
                    return this._count;
                }
                // Counts slashes strictly between the first and last character, so a leading or
                // trailing '/' adds no segment: "/a/b", "a/b/" and "/a/b?x=1" all give 2, while
                // "/" and "" give 0.
                this._count = 1;

                for (var i = 1; i < this._eof - 1; i++)
                {
                    if (this._path[i] == '/')
                    {
                        this._count++;
                    }
                }

                return this._count;
            }
        }

        public RoutePartKey this[int index]
        {
            get
            {
                // Indices at or past Count throw, which covers every index on a null or empty
                // path.
                if (index >= this.Count)
                    throw new IndexOutOfRangeException();

                var start = 0;
                var split = this._path[0] == '/' ? 1 : 0;
                var slashIndex = split;

                // Trace "/a/b", index 1: split starts at 1, the slash at 2 ends segment 0 and
                // moves split to 3, no slash follows before _eof, so the final return gives (3,
                // 1), which is "b".
                while ((slashIndex = this._path.IndexOf('/', slashIndex, this._eof-slashIndex)) != -1)
                {
                    if (start++ == index)
                    {
                        return new RoutePartKey(this._path, split, slashIndex - split);
                    }
                    split = slashIndex + 1;
                    slashIndex++;
                }

                return new RoutePartKey(this._path, split, this._eof - split);
            }
        }

        /// <summary>
        /// Returns the struct enumerator directly, so foreach over a tokenizer needs no boxing.
        /// </summary>
        public Enumerator GetEnumerator()
        {
            return new Enumerator(this._path);
        }

        public struct Enumerator : IDisposable, IEnumerator, IEnumerator<RoutePartKey>
        {
            readonly int _eof;
            readonly string _path;
            int _index;
            int _length;

            public Enumerator(string path)
            {
                this._path = path;
                this._index = -1;
                this._length = -1;
                if (this._path == null) this._eof = -1;
                else
                {
                    this._eof = path.IndexOf('?');
                    if (this._eof < 0) this._eof = path.Length;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            public RoutePartKey Current
            {
                get
                {
                    // Meaningful only after MoveNext returned true; before that, index and length
                    // are both -1.
                    return new RoutePartKey(this._path, this._index, this._length);
                }
            }

            public void Dispose()
            {
                //Nothing
            }

            public bool MoveNext()
            {
                // Stops for a null path (_eof -1) and for an empty path or one starting with '?'
                // (_eof 0).
                if (_index >= _eof || _eof == 0) return false;
                if (_index == -1)
                {
                    _index = _path[0] == '/' ? 1 : 0;
                }
                else
                {
                    // Skips the previous segment and its separator: after "a" in "a/b" the index
                    // becomes 0 + 1 + 1 = 2.
                    _index += _length + 1;
                }

                if (_index >= _eof) return false;
                var endIndex = _path.IndexOf('/', _index, _eof - _index);
                if (endIndex != -1)
                {
                    _length = endIndex - _index;
                    return true;
                }
                //Last character
                if (this._path[this._eof - 1] == '/') return false;
                _length = _eof - _index;
                return true;
            }

            public void Reset()
            {
                // Back to the state before the first segment, so the next MoveNext restarts at the
                // path start.
                this._index = -1;
                this._length = -1;
            }
        }
    }
}
