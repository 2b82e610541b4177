/*
 * Orders objects by an integer priority, ascending. PriorityObject compares itself with another
 * PriorityObject, and PriorityObjectComparer compares any pair of IPriorityObject items, placing
 * nulls first.
 */
using System.Collections.Generic;

namespace BRARIMEX
{

    public class PriorityObject : IPriorityObject, System.IComparable, System.IComparable<PriorityObject>
    {

        protected int priority;

        public PriorityObject()
        { }


        /// <summary>
        /// An argument that is not a PriorityObject becomes null, so the result is 1.
        /// </summary>
        int System.IComparable.CompareTo(object obj)
        {
            return CompareTo(obj as PriorityObject);
        }

        public virtual int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        public int CompareTo(PriorityObject other)
        {
            // Reads the field rather than the virtual Priority, so an override of Priority does
            // not change the ordering. Any instance sorts after null.
            return other != null ? priority.CompareTo(other.priority) : 1;
        }

        public override string ToString()
        {
            return "Priority: " + priority;
        }
    }

    public sealed class PriorityObjectComparer<T> : IComparer<T> where T : class, IPriorityObject
    {

        public PriorityObjectComparer() { }

        public static PriorityObjectComparer<T> Default = new PriorityObjectComparer<T>();

        public int Compare(T x, T y)
        {
            if (x == null) return y == null ? 0 : -1;
            if (y == null) return 1;
            return x.Priority.CompareTo(y.Priority);
        }
    }

}
