/*
 * Provides object pools whose return step empties each collection, so a borrowed collection starts
 * empty. Only IList and IDictionary instances can be cleared. Returning any other collection
 * throws ArgumentException, after the base pool's own return handling has run.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
    public abstract class CollectionPool : QuickObjectPool
    {
        protected CollectionPool()
        {
            
        }

        /// <inheritdoc />
        protected override void OnReturn(object value)
        {
            base.OnReturn(value);
            
            // A null value still passes through the base pool's return handling but is not
            // cleared.
            if (value == null)
            {
                return;
            }
            
            ClearCollection(value);
        }


        #region Collection Utility
        protected virtual void ClearCollection(object collection)
        {
            if (collection is IList)
            {
                (collection as IList).Clear();
            }
            else if (collection is IDictionary)
            {
                (collection as IDictionary).Clear();
            }
            else
            {
                throw new System.ArgumentException("Collection of unknown type: " + collection.GetType(), "collection");
            }
        }

        #endregion
    }

    public class CollectionPool<T> : QuickObjectPool<T> where T : class, ICollection
    {
        public CollectionPool()
        {
        }

        public CollectionPool(IPoolRepository repository) : base(repository)
        {
        }

        protected override void OnReturn(T value)
        {
            base.OnReturn(value);
            ClearCollection(value);
        }
        
        #region Collection Utility
        /// <summary>
        /// Virtual so that a subclass can clear other collection kinds instead of throwing.
        /// </summary>
        protected virtual void ClearCollection(T collection)
        {
            if (collection is IList)
            {
                (collection as IList).Clear();
            }
            else if (collection is IDictionary)
            {
                (collection as IDictionary).Clear();
            }
            else
            {
                throw new System.ArgumentException("Collection of unknown type: " + collection.GetType(), "collection");
            }
        }
        #endregion
    }
}
