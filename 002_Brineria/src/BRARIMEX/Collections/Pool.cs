/*
 * Pools objects of one type while tracking each one created. Pool<T> maps every live object, by
 * reference, to a PoolEntry that says whether it is handed out, and keeps free objects in an
 * IPoolRepository. GetEntry pops a free object or creates one through the abstract Create, then
 * raises acquire callbacks; Return marks the entry inactive and either deposits the object or,
 * when the free limit is hit or the deposit fails, destroys it and forgets its entry. PoolEntry
 * wraps a handed-out value so disposing it returns that value, and AnonymousPool supplies Create
 * from a delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRARIMEX.Collections
{
    /// <summary>
    /// Pairs a value with the pool that made it; IsActive is true while the value is handed out.
    /// </summary>
    public class PoolEntry<T>
        : DisposableObject
    {
        /// <summary>
        /// Shared placeholder with no pool and a default value, given out when Create returns null;
        /// it is never active, so disposing it does nothing.
        /// </summary>
        public static readonly PoolEntry<T> Empty = new PoolEntry<T>(null, default(T));

        protected T value;
        protected Pool<T> pool;
        protected bool isActive;

        public PoolEntry( Pool<T> pool, T value)
        {
            this.pool = pool;
            this.value = value;
        }

        public T Value
        {
            get
            {
                return this.value;
            }
        }
        public Pool<T> Pool
        {
            get
            {
                return pool;
            }
        }
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            internal set
            {
                isActive = value;
            }
        }

        protected override void Dispose( bool disposing)
        {
            base.Dispose( disposing);
            if ( disposing)
            {
                // An inactive entry, already returned or never handed out, is not returned a
                // second time.
                if ( !this.IsActive)
                {
                    return;
                }

                // Return the entry..
                if ( pool.Return( value))
                {
                    return;
                }

                // The value might not have  been returned (because of a 'MaxFreeObjects' restriction..
                {
                    // But if it wasnt returned then the entry should be invalid..
                    this.pool = null;
                    this.value = default( T);
                }
            }
        }

        public static explicit operator T(PoolEntry<T> entry)
        {
            // A null entry converts to default(T) rather than throwing.
            return entry != null ? entry.Value : default( T);
        }
    }

    public abstract class Pool
        : DisposableObject
    {
        /// <summary>
        /// Any value of zero or below means no limit on free objects.
        /// </summary>
        protected int maxFreeCount = -1;

        protected Pool()
        {
        }

        public static Pool<T> Create<T>(IPoolRepository<T> repository, Func<Pool<T>, T> factory)
        {
            // The repository holds free objects and the factory receives the new pool when it must
            // make one.
            return new AnonymousPool<T>(repository, factory);
        }

        public int MaxFreeCount
        {
            get { return maxFreeCount; }
            set { maxFreeCount = value; }
        }
        public bool HasMaxFreeObjects()
        {
            // Example: with a limit of 3 and 3 free objects this is true, so the next returned
            // object is destroyed instead of stored.
            return maxFreeCount <= 0 ? false : FreeCount >= maxFreeCount;
        }

        public abstract int Count { get; }
        public abstract int FreeCount { get; }

        public abstract object GetObject();
        public abstract bool ReturnObject(object value);

        public abstract bool DestroyObject(object value);

        //Count of objects cleared..
        public abstract int Clear(bool clearActive = false);

        protected override void Dispose( bool disposing)
        {
        }
    }
    /// <summary>
    /// Tracks every object it created, keyed by reference; free objects live in the repository.
    /// </summary>
    public abstract class Pool<T>
        : Pool
    {
        /// <summary>
        /// Holds the free objects only; FreeCount is its count, while Count covers every tracked
        /// object, free or handed out.
        /// </summary>
        protected IPoolRepository<T> repository;
        /// <summary>
        /// Created on first read as the default comparer; the objects dictionary uses reference
        /// equality regardless.
        /// </summary>
        protected IEqualityComparer<T> equality;

        /// <summary>
        /// Keys are the objects themselves, compared by reference, so each live object has its own
        /// entry.
        /// </summary>
        protected Dictionary<T, PoolEntry<T>> objects;

        private Pool()
        {
            // Subclasses reach this through the protected constructor, so the dictionary always
            // exists.
            this.objects = new Dictionary<T, PoolEntry<T>>(ReferenceEquality<T>.Default);
        }
        protected Pool( IPoolRepository<T> repository)
            : this()
        {
            this.repository = repository;
        }

        public abstract T Create();

        //---------- Events --------------------------------------------------

        public event Action<Pool<T>, T> Created;
        public event Action<Pool<T>, T> Acquired;
        public event Action<Pool<T>, T> Returned;
        public event Action<Pool<T>, T> Destroying;

        //---------- Interface -----------------------------------------------

        public override int Count
        {
            get { return objects.Count; }
        }
        public override int FreeCount
        {
            get { return repository.Count; }
        }

        public IEqualityComparer<T> Equality
        {
            get
            {
                return this.equality ?? (this.equality = EqualityComparer<T>.Default);
            }
            set
            {
                this.equality = value;
            }
        }

        public virtual T Get()
        {
            return GetEntry().Value;
        }
        public PoolEntry<T> GetEntry()
        {
            T value;
            PoolEntry<T> entry;

            // An empty repository means a new object; otherwise a free one is reused.
            if (FreeCount <= 0)
            {
                value = Create();
                if (value == null)
                {
                    // A null from Create gives the shared Empty entry, with nothing tracked and no
                    // callbacks.
                    return PoolEntry<T>.Empty;
                }

                entry = new PoolEntry<T>(this, value) { IsActive = true };
                //insert the object as an active entry..
                objects[GetObjectKey(value)] = entry;

                // Objects implementing IHavePool are told which pool owns them.
                if (value is IHavePool)
                {
                    (value as IHavePool).Pool = this;
                }

                // For a new object the order is Created, then IPoolObject.OnAcquire, then
                // Acquired.
                OnCreate(value);
            }
            else
            {
                value = Pop();
                // A reused object must already be tracked; an object deposited in the repository
                // without an entry makes this lookup throw KeyNotFoundException.
                entry = objects[GetObjectKey(value)];
                entry.IsActive = true;
            }

            {
                IPoolObject poolObject = value as IPoolObject;
                if (poolObject != null)
                {
                    poolObject.OnAcquire();
                }

                OnAcquire(value);
                return entry;
            }
        }

        public override object GetObject()
        {
            return Get();
        }

        public virtual bool Return(T value)
        {
            T key = GetObjectKey(value);

            PoolEntry<T> entry;
            if (!objects.TryGetValue(key, out entry))
            {
                // Objects this pool did not create, or has already forgotten, are refused without
                // callbacks.
                return false;
            }

            entry.IsActive = false;

            IPoolObject valueAsPoolObject = value as IPoolObject;
            // Push is not tried when the free limit is reached; if the limit is reached or the
            // deposit fails, the object is destroyed below.
            if (!HasMaxFreeObjects() && Push(value))
            {
                if (valueAsPoolObject != null)
                    valueAsPoolObject.OnReturn();

                OnReturn(value);
                return true;
            }
            if (valueAsPoolObject != null)
                valueAsPoolObject.OnDestroy();

            OnDestroy(value);
            // After OnDestroy the entry is dropped, so the pool no longer counts the object and a
            // later Return of it gives false.
            objects.Remove(key);
            return false;
        }
        public override bool ReturnObject(object value)
        {
            // A non-null value of another type makes the cast throw InvalidCastException.
            return Return((T)value);
        }

        public virtual bool Destroy(T value)
        {
            T key = GetObjectKey(value);

            PoolEntry<T> entry;
            if (!objects.TryGetValue(key, out entry))
            {
                return false;
            }

            // Marks the entry inactive, runs the destroy callbacks, which dispose an IDisposable
            // value, and forgets the object.
            entry.IsActive = false;

            IPoolObject valueAsPoolObject = value as IPoolObject;
            if (valueAsPoolObject != null)
                valueAsPoolObject.OnDestroy();

            OnDestroy(value);
            objects.Remove(key);
            return true;
        }
        public override bool DestroyObject(object value)
        {
            return Destroy((T)value);
        }

        public override int Clear( bool clearActive = false)
        {
            int cleared = 0;

            // Clear all free objects..
            foreach ( T value in repository)
            {
                // Only free objects still tracked are counted; ones in the repository without an
                // entry are skipped but still removed by the Clear below.
                if (ClearValue( value))
                {
                    cleared++;
                }
            }

            // Emptied after the loop so the repository is not changed while being enumerated.
            repository.Clear();

            // And iterate over every active object and clear them as well with DoClearValue..
            if (clearActive)
            {
                // Every remaining entry counts, whether handed out or not.
                cleared += objects.Count;
                foreach( KeyValuePair< T, PoolEntry<T>> pair in objects)
                {
                    DoClearValue( pair.Value.Value);
                }

                objects.Clear();
            }

            return cleared;
        }

        //---------- Overrides -----------------------------------------------

        protected virtual bool ReleaseEntry(PoolEntry<T> entry)
        {
            // An entry from another pool is refused; otherwise the same store-or-destroy rule as
            // Return applies.
            if (entry.Pool != this)
            {
                return false;
            }

            T value = entry.Value;

            //release the entry..
            entry.IsActive = false;

            IPoolObject valueAsPObject = value as IPoolObject;
            if (!HasMaxFreeObjects() && Push(value))
            {
                if (valueAsPObject != null)
                    valueAsPObject.OnReturn();

                OnReturn(value);
                return true;
            }
            if (valueAsPObject != null)
                valueAsPObject.OnDestroy();

            OnDestroy(value);
            this.objects.Remove(GetObjectKey(value));
            return false;
        }
        protected virtual T Pop()
        {
            return repository.Withdraw();
        }
        protected virtual bool Push(T value)
        {
            return repository.Deposit(value);
        }

        protected override void Dispose( bool disposing)
        {
            base.Dispose( disposing);
            if ( !disposing)
                return;

            // Only tracking is dropped: no destroy callbacks run and the repository keeps its free
            // objects.
            this.objects.Clear();
        }
        protected bool ClearValue( T value)
        {
            PoolEntry<T> entry;
            T key = GetObjectKey( value);
            if ( !objects.TryGetValue( key, out entry))
            {
                return false;
            }

            DoClearValue( value);
            return objects.Remove( key);
        }
        protected void DoClearValue( T value)
        {
            try
            {
                // Runs the return callbacks and then the destroy callbacks, as if the object had
                // been returned and then discarded.
                IPoolObject poolObject = value as IPoolObject;
                if ( poolObject != null)
                    poolObject.OnReturn();

                OnReturn( value);

                if ( poolObject != null)
                    poolObject.OnDestroy();

                OnDestroy( value);
            }
            catch( Exception e)
            {
                // To prevent breaking the for-each loop.. (just in case the enum throws an argumet..)
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Every lookup goes through GetObjectKey to this method; an override changes what
        /// identifies an object in the objects dictionary.
        /// </summary>
        protected virtual T GetKey(T value)
        {
            // The object itself is the key, compared by reference.
            return value;
        }
        protected virtual void OnCreate(T value)
        {
            if (Created != null)
            {
                Created(this, value);
            }
        }
        protected virtual void OnAcquire(T value)
        {
            if (Acquired != null)
            {
                Acquired(this, value);
            }
        }
        protected virtual void OnReturn(T value)
        {
            if (Returned != null)
            {
                Returned(this, value);
            }
        }
        protected virtual void OnDestroy(T value)
        {
            if (Destroying != null)
            {
                Destroying(this, value);
            }

            // Values implementing IDisposable are disposed after the Destroying event, so an
            // override that skips the base call skips both.
            IDisposable disposable = value as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        protected T GetObjectKey(T value)
        {
            return GetKey( value);
        }
    }
    public class AnonymousPool<T>
        : Pool<T>
    {
        protected Func<Pool<T>, T> factory;

        public AnonymousPool( IPoolRepository<T> repository, Func<Pool<T>, T> factory)
            : base( repository)
        {
            this.factory = factory;
        }

        public Func<Pool<T>, T> Factory
        {
            get
            {
                return factory;
            }
            set
            {
                this.factory = value;
            }
        }

        public override T Create()
        {
            // Without a factory, Activator.CreateInstance<T> is used, which needs a public
            // parameterless constructor.
            return factory != null ? factory(this) : Activator.CreateInstance<T>();
        }
    }
}
