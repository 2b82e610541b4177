/*
 * Broadcasts property writes to a set of property collections held only through weak references.
 * GetOrCreateContext always creates and registers a new collection, which stays reachable only
 * while the caller keeps it. SetValue, ClearValue and ForEach reach just the collections whose
 * reference is still alive, optionally narrowed by a predicate.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
namespace Brineria.Collections
{
    public class PropertyCollectionUnion
    {
        protected List<BRARIMEXWeakReference<IPropertyCollection>> weakObjects = new List<BRARIMEXWeakReference<IPropertyCollection>>();

        public IPropertyCollection GetOrCreateContext()
        {
            var obj = new PropertyCollection();
            Add(obj);
            return obj;
        }

        public T GetOrCreateContext<T>() where T : IPropertyCollection, new()
        {
            T obj = new T();
            Add(obj);
            return obj;
        }

        public void ReturnContext(IPropertyCollection properties)
        {
            Remove(properties);
        }

        public virtual void SetValue(string name, object value, Predicate<IPropertyCollection> match = null)
        {
            ForEach(x => x[name] = value, match);
        }

        public virtual void ClearValue(string name, Predicate<IPropertyCollection> match = null)
        {
            // Writes null under the name rather than removing the entry.
            ForEach(x => x[name] = null, match);
        }

        public virtual void ForEach(Action<IPropertyCollection> action, Predicate<IPropertyCollection> match = null)
        {
            if (match == null) weakObjects.ForEach(x => action(x.Target), x => x.IsAlive);
            else weakObjects.ForEach(x => action(x.Target), x => x.IsAlive && match(x.Target));
        }

        protected void Add(IPropertyCollection value)
        {
            // Reuses the first slot whose target is gone before appending, so dead entries are
            // recycled.
            foreach (var o in weakObjects)
            {
                if (o.IsAlive) continue;
                o.Target = value;
                return;
            }
            weakObjects.Add(new BRARIMEXWeakReference<IPropertyCollection>(value));
        }

        protected void Remove(IPropertyCollection value)
        {
            // Matches by reference; an unregistered value is ignored.
            var indexOf = weakObjects.IndexOf(x => x.Target == value);
            if (indexOf >= 0)
                weakObjects.RemoveAt(indexOf);
        }
    }
}
