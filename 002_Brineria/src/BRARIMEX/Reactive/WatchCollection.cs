/*
 * A list of PropertyWatch objects that can be retargeted together. SwitchSubject sets each watch's
 * Subject, so each watch leaves the old subject and refreshes when the new subject notifies.
 */
using System.Collections.Generic;

namespace BRARIMEX.Reactive
{
    public class WatchCollection : List<PropertyWatch>
    {
        public WatchCollection()
        {
        }

        public WatchCollection(IEnumerable<PropertyWatch> collection) : base(collection)
        {
        }

        public WatchCollection(int capacity) : base(capacity)
        {
        }

        public void SwitchSubject(object subject)
        {
            for (int i = 0, count = this.Count; i < count; i++)
            {
                this[i].Subject = subject;
            }
        }
    }
}
