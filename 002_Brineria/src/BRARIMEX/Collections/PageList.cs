/*
 * Tracks a cursor over a list split into fixed-size pages. PageListBase owns the position state,
 * which is the active index, the page it falls on and its offset within that page, and each setter
 * recomputes the others so they stay consistent; it asks subclasses only for the item count.
 * PageList and PageList<T> supply that count from an IList or IList<T> source, read items at the
 * cursor or at page-relative indexes, and fetch whole pages through the GetPage extension.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Extensions;

namespace BRARIMEX.Collections
{
    public abstract class PageListBase
    {
        /// <summary>
        /// Setting ActiveIndex keeps activeIndex equal to page * pageSize + offset.
        /// </summary>
        protected int page, offset, activeIndex;
        protected int pageSize = 10;

        protected abstract int GetCount();

        protected PageListBase()
        {
        }

        /// <summary>
        /// the actual index of an item in source
        /// </summary>
        public int ActiveIndex
        {
            get { return activeIndex; }
            set
            {
                if (value == activeIndex)
                {
                    return;
                }

                if (value < 0)
                {
                    throw new IndexOutOfRangeException(String.Format("index = {0}", value));
                }

                int count = this.GetCount();
                // An index at or past the end throws only when there are items; with an empty
                // source any non-negative index is accepted.
                if (value >= count && count > 0)
                {
                    throw new IndexOutOfRangeException(String.Format("index = {0}", value));
                }

                activeIndex = value;
                // Example: index 23 with page size 10 gives page 2 and offset 3.
                page = value / this.pageSize;
                offset = value % this.pageSize;
            }
        }

        /// <summary>
        /// The index offset between 'Page' * 'PageSize'..
        /// .. e.g. a 'ActiveIndex' of 11 with PageSize equal to 10 would produce a offset of 1
        /// </summary>
        public int Offset
        {
            get { return offset; }
            set
            {
                if (value < 0)
                {
                    throw new IndexOutOfRangeException("Offset must be zero-based value! Value: " + value);
                }
                if (value == offset)
                {
                    return;
                }

                // Moves the active index by the difference, so range checks still apply and an
                // offset past the page size spills into later pages: with page size 10 and index
                // 21, setting Offset to 12 gives index 32, page 3, offset 2.
                ActiveIndex += value - offset;
            }
        }

        /// <summary>
        /// Gets the total count.
        /// </summary>
        public int Count
        {
            get { return this.GetCount(); }
        }

        /// <summary>
        /// The current page..
        /// </summary>
        public int Page
        {
            get { return page; }
            set
            {
                // Nothing changes when Property.Set reports false for an unchanged page.
                if (!Property.Set(ref page, value))
                {
                    return;
                }

                // Keeps the offset within the page; on a partial page the index is held at the last
                // item.
                activeIndex = (value * pageSize) + offset;
                int count = this.GetCount();
                // Example: count 25, page size 10, offset 7; setting Page to 2 gives index 27,
                // which is past the end, so it becomes 24 with offset 4. When the page starts at
                // or past the end, the index is left beyond the count.
                if (activeIndex >= count && value * pageSize < count)
                {
                    activeIndex = count - 1;
                    offset = activeIndex - (value * pageSize);
                }
            }
        }

        /// <summary>
        /// The total page count..
        /// </summary>
        public int Pages
        {
            get
            {
                if (this.pageSize < 1)
                {
                    return 0;
                }

                int count = this.GetCount();
                // Rounds up: 25 items in pages of 10 give 2 + 1 = 3 pages; 20 items give exactly
                // 2.
                return (count / pageSize) + (count % pageSize == 0 ? 0 : 1);
            }
        }

        /// <summary>
        /// The page size..
        /// </summary>
        public int PageSize
        {
            get { return this.pageSize; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", value, "The page size cant be less than 0!");

                if (!Property.Set(ref pageSize, value))
                {
                    return;
                }

                if (value == 0)
                {
                    // With no page size, page and offset drop to 0 while activeIndex keeps its
                    // value.
                    page = offset = 0;
                }
                else
                {
                    // fix the 'Page' and 'Offset'
                    page = (activeIndex / value);
                    // Example: active index 23 with a new page size of 5 gives page 4, offset 3.
                    offset = (activeIndex % value);
                }
            }
        }

        public bool HasNextPage
        {
            get
            {
                // True while the next page's first index is below the count: page 1, size 10,
                // count 21 gives 20 < 21.
                return (page * pageSize) + pageSize < this.GetCount();
            }
        }
        public bool HasBackPage
        {
            get { return page > 0; }
        }
        public bool HasNextElement
        {
            get { return activeIndex + 1 < this.GetCount(); }
        }
        public bool HasBackElement
        {
            get { return activeIndex > 0; }
        }
        public bool MoveBackElement()
        {
            if (!HasBackElement)
                return false;

            // Goes through the ActiveIndex setter, so page and offset follow; stepping from index
            // 10 to 9 with size 10 moves to page 0, offset 9.
            ActiveIndex--;
            return true;
        }
        public bool MoveNextElement()
        {
            if (!HasNextElement)
                return false;

            ActiveIndex++;
            return true;
        }

        public bool MoveBackPage()
        {
            if (!HasBackPage)
                return false;

            this.Page = Math.Min(this.Page - 1, this.Pages);

            return true;
        }
        public bool MoveNextPage()
        {
            if (!HasNextPage)
                return false;

            // The Page setter keeps the offset, clamping it to the last item when the target page
            // is partial.
            this.Page = Math.Min(this.Page + 1, this.Pages);

            return true;
        }

        public int HumanizePage()
        {
            int page = Page;
            // Converts the zero-based page to a one-based number for display.
            return page >= 0 ? page + 1 : 0;
        }
        public int HumanizePages()
        {
            int pages = Pages;
            // An empty list still reports one page.
            return pages > 0 ? pages : 1;
        }
    }

    public class PageList
        : PageListBase
    {
        /// <summary>
        /// May be null; the count then reads as 0.
        /// </summary>
        protected IList source;

        public PageList()
            : this(new List<object>())
        {
        }
        public PageList( IList source)
        {
            this.source = source;
        }

        /// <summary>
        /// The actual content..
        /// </summary>
        public IList Source
        {
            get
            {
                return source;
            }
            set
            {
                // Replacing the source keeps the current position, which is not checked against
                // the new count.
                this.source = value;
            }
        }
        public object Active
        {
            get
            {
                return this.source[activeIndex];
            }
            set
            {
                this.source[activeIndex] = value;
            }
        }

        public object this[int index]
        {
            get
            {
                return this.source[index];
            }
            set
            {
                this.source[index] = value;
            }
        }

        public object GetByPage( int index)
        {
            // Convert the 'Page' based index into a global index..
            // e.g. Index of 3 and a PageSize of 15 produces an index of 48 (which is within the fourth page)
            index = (this.page * this.pageSize) + index;

            object retVal;
            // An index outside the source, or a null source, gives null instead of throwing.
            TryGet( index, out retVal);
            return retVal;
        }
        public bool TryGet( int index, out object value)
        {
            if ( source != null && index >= 0 && index < source.Count)
            {
                value = source[ index];
                return true;
            }

            value = null;
            return false;
        }

        public List<object> GetPage()
        {
            return GetPage( this.page);
        }
        public List<object> GetPage( int index)
        {
            // Passes the page number and current page size to the GetPage extension.
            return source.GetPage(index, pageSize);
        }
        public void GetPage( int index, IList retVal)
        {
            source.GetPage(index, pageSize, retVal);
        }

        protected override int GetCount()
        {
            return this.source == null ? 0 : this.source.Count;
        }
    }

    /// <summary>
    /// Generic form of PageList over IList&lt;T&gt;, with the same position logic from the base
    /// class.
    /// </summary>
    public class PageList<T>
        : PageListBase
    {
        protected IList<T> source;

        public PageList()
        {
            this.source = new List<T>();
        }
        public PageList( IList<T> source)
        {
            this.source = source;
        }

        /// <summary>
        /// The actual content..
        /// </summary>
        public IList<T> Source
        {
            get
            {
                return source;
            }
            set
            {
                this.source = value;
            }
        }
        public T Active
        {
            get
            {
                return this.source[activeIndex];
            }
            set
            {
                this.source[activeIndex] = value;
            }
        }

        public T this[int index]
        {
            get
            {
                return this.source[index];
            }
            set
            {
                this.source[index] = value;
            }
        }

        public object GetByPage( int index)
        {
            // Convert the 'Page' based index into a global index..
            // e.g. Index of 3 and a PageSize of 15 produces an index of 48 (which is within the fourth page)
            index = (this.page * this.pageSize) + index;

            T retVal;
            TryGet( index, out retVal);
            // Returned as object, so a value-type T is boxed, and a miss gives default(T) rather
            // than null.
            return retVal;
        }
        public bool TryGet( int index, out T value)
        {
            if ( source != null && index >= 0 && index < source.Count)
            {
                value = source[ index];
                return true;
            }

            // For a value type the default may equal a stored item, so the return value is what
            // tells a miss apart.
            value = default( T);
            return false;
        }

        public List<T> GetPage()
        {
            return GetPage( this.page);
        }
        public List<T> GetPage( int index)
        {
            return source.GetPage(index, pageSize);
        }
        public void GetPage( int index, IList<T> retVal)
        {
            source.GetPage( index, pageSize, retVal);
        }

        protected override int GetCount()
        {
            return this.source == null ? 0 : this.source.Count;
        }
    }
}
