/*
 * Makes clones of a source object across repeated Update calls and passes each clone, with this
 * instance, to the OnCreate listeners. Frequency sets the pace: below 1 it skips calls between
 * clones, and at 1 or more it makes whole clones per call. IsDone compares the live Count against
 * MaxCount, but nothing here writes to count, so only whatever backs that live value can end
 * production. CreateClone makes one extra clone on demand and ignores both the pace and the limit.
 */
#region References

using System;

#endregion

namespace BRARIMEX.Engine
{
    public class CloneDiscrete
    {
        private object _current;

        protected int updateCounter;

        protected ILiveValue<int> count;

        protected ILiveValue<int> maxCount;

        protected ICloneable source;

        protected EventList<Action<CloneDiscrete, object>> onCreate;

        protected float frequency = 1;
        public CloneDiscrete()
        {

        }

        public EventList<Action<CloneDiscrete, object>> OnCreate
        {
            get { return onCreate; }
            set { onCreate = value; }
        }

        public ICloneable Source
        {
            get { return source; }
            set { source = value; }
        }

        public float Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        public ILiveValue<int> Count
        {
            get { return count; }
            set { count = value; }
        }

        public ILiveValue<int> MaxCount
        {
            get { return maxCount; }
            set { maxCount = value; }
        }

        public bool IsDone
        {
            // A missing count or maxCount reads as 0, so with no MaxCount set IsDone is true at
            // once and Update makes nothing.
            get { return LiveValue.GetValue<int>(count, 0) >= LiveValue.GetValue<int>(maxCount, 0); }
        }

        public void Update()
        {
            if (source == null)
            {
                return;
            }
            if (frequency <= 0f)
            {
                return;
            }
            if (frequency < 1)
            {
                var rate = (int)Math.Ceiling(1f / frequency);
                // For frequency 0.25 the rate is ceil(4) = 4, so calls with the counter at 0
                // through 3 return early. The fifth call resets the counter and makes one clone,
                // which gives one clone every five calls.
                if (updateCounter++ < rate)
                {
                    return;
                }
                updateCounter = 0;
            }
            // For frequency 2.7 this makes floor(2.7) = 2 clones per call. The IsDone test before
            // each clone can stop the loop early.
            var count = frequency >= 1 ? (int)Math.Floor(frequency) : 1;
            for (int i = 0; i < count && !IsDone; i++)
            {
                _current = source.Clone();
                onCreate.Execute(this, _current);
            }
            // _current is non-null only while listeners run, so it is cleared once the batch is
            // done.
            _current = null;
        }

        public object CreateClone()
        {
            if (source == null)
            {
                return null;
            }
            var last = _current;
            // _current holds the new clone while the listeners run and is then set back. A call
            // made from inside an Update callback therefore leaves that callback's clone in place.
            var ret = _current = source.Clone();
            onCreate.Execute(this, _current);
            _current = last;
            return ret;
        }
    }
}
