/*
 * Lets callers read a value of T without knowing its source. The source can be a stored constant
 * (ConstantValue, or ConstantStruct with an unset state), a delegate run on every read
 * (FunctionValue), a conversion of another live value (LiveConverter), or LiveValueProxy, which
 * picks among constant, function and nested live value according to Source. Proxies raise
 * ValueChanged when a setting actually changes, unless Silence is above zero. UseConstant,
 * UseFunction, UseLive, UseConstantAs and UseLiveAs raise Silence on reactive proxies around their
 * writes, so a batch started from zero ends in one notification.
 */
using System;
using System.Runtime.InteropServices;

using UnityEngine;

namespace BRARIMEX
{

    /// <summary>
    /// Holds a plain value set through the constructor or the Value setter. Unity serializes the
    /// field, and no change events are raised.
    /// </summary>
    [Serializable]
    public class ConstantValue<T> : ILiveValue<T>
    {
        [SerializeField] protected T constant;

        public ConstantValue(T constant)
        {
            this.constant = constant;
        }

        object ILiveValue.Value
        {
            get { return constant; }
        }

        public T Value
        {
            get
            {
                return constant;
            }
            set
            {
                constant = value;
            }
        }

        public bool HasValue
        {
            // For a non-nullable value type T this is always true, so a ConstantValue<int> holding
            // 0 still reports a value. For reference types and Nullable<T> it is false only when
            // the value is null.
            get { return constant != null; }
        }

        public bool IsDynamic
        {
            get { return false; }
        }

        /// <summary>
        /// <para>Set to zero/null</para>
        /// </summary>
        public void Clear()
        {
            constant = default(T);
        }

    }

    /// <summary>
    /// Holds a struct value that may be unset: the parameterless constructor and Clear leave it
    /// unset, and HasValue then reports false.
    /// </summary>
    [Serializable]
    public class ConstantStruct<T> : ILiveValue<T>
        where T : struct
    {
        [SerializeField] protected T? constant;

        public ConstantStruct()
        {
            constant = null;
        }

        public ConstantStruct(T constant)
        {
            this.constant = constant;
        }

        object ILiveValue.Value
        {
            // The untyped view returns null for the unset state instead of throwing.
            get { return constant.HasValue ? constant.Value : (object)null; }
        }

        public T Value
        {
            get
            {
                // Reading while unset throws InvalidOperationException from Nullable<T>.Value, so
                // check HasValue or use LiveValue.TryGetValue first.
                return constant.Value;
            }
            set
            {
                constant = value;
            }
        }

        public bool IsDynamic
        {
            get { return false; }
        }

        public bool HasValue
        {
            get { return constant.HasValue; }
        }

        /// <summary>
        /// <para>Set to zero/null</para>
        /// </summary>
        public void Clear()
        {
            constant = null;
        }
    }

    /// <summary>
    /// Invokes the delegate on each read, so consecutive reads can differ and no result is cached.
    /// A null delegate reads as default(T), or null through the untyped view, and HasValue is then
    /// false.
    /// </summary>
    public class FunctionValue<T> : ILiveValue<T>
    {
        protected Func<T> function;

        public FunctionValue(Func<T> function)
        {
            this.function = function;
        }

        object ILiveValue.Value
        {
            get { return function != null ? (object)function.Invoke() : null; }
        }

        public T Value
        {
            get { return function != null ? function.Invoke() : default(T); }
        }

        public bool IsDynamic
        {
            get { return true; }
        }

        public bool HasValue
        {
            get
            {
                return function != null;
            }
        }

        public Func<T> Function
        {
            get
            {
                return function;
            }
            set
            {
                function = value;
            }
        }
    }

    /// <summary>
    /// Stores the constant, the function and the Source choice shared by proxies, together with the
    /// change-notification state. Derived classes pass their nested live value into ProxyValue and
    /// ProxyHasValue, which decide the result.
    /// </summary>
    public class LiveValueProxyBase<T> : IReactiveLiveValue
    {
        //  value state
        [SerializeField] protected LiveValueSource source = LiveValueSource.Live;
        [SerializeField] protected T constant;
        /// <summary>
        /// Unlike constant and source, the function is not marked for Unity serialization, so it is
        /// set only from code.
        /// </summary>
        protected Func<T> function;

        //  reactive state
        protected EventList<Action<IReactiveLiveValue>> valueChanged;
        /// <summary>
        /// Notifications are suppressed while this is above zero; LiveValue's Use* helpers
        /// increment and decrement it in pairs.
        /// </summary>
        protected int silence;

        //  comparison
        protected System.Collections.Generic.IEqualityComparer<T> equality;

        public LiveValueProxyBase()
        {
            // Starts as AnyEqualityComparer<T>.Default, which the Constant setter uses to skip
            // writes that change nothing.
            equality = Collections.AnyEqualityComparer<T>.Default;
        }

        public EventList<Action<IReactiveLiveValue>> ValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        public int Silence
        {
            get
            {
                return silence;
            }
            set
            {
                // Negative values clamp to zero. Every real change, including the drop back to
                // zero, calls NotifyValueChanged. A change that stays above zero is swallowed by
                // the silence check, so a batch started from zero ends in exactly one
                // notification, even if no value changed inside it.
                value = value > 0 ? value : 0;
                if (silence == value) return;
                silence = value;

                NotifyValueChanged();
            }
        }

        public LiveValueSource Source
        {
            get
            {
                return source;
            }
            set
            {
                if (source == value) return;
                source = value;
                NotifyValueChanged();
            }
        }

        public T Constant
        {
            get
            {
                return constant;
            }
            set
            {
                if (equality.Equals(constant, value)) return;
                constant = value;
                NotifyValueChanged();
            }
        }

        public Func<T> Function
        {
            get
            {
                return function;
            }
            set
            {
                // Delegates compare by target and method, so assigning an equal delegate again
                // raises nothing.
                if (function == value) return;
                function = value;
                NotifyValueChanged();
            }
        }

        public bool IsDynamic
        {
            // The base class does not implement ILiveValueProxy itself, so a derived type that
            // also lacks it passes null here and gets false.
            get { return LiveValue.IsDynamic(this as ILiveValueProxy); }
        }

        /// <summary>
        /// Equality comparer that outset the reaction. Can't be null
        /// </summary>
        public System.Collections.Generic.IEqualityComparer<T> Equality
        {
            get { return equality; }
            // A null assignment restores the default comparer, so the field is never null and
            // Constant's setter can call it without a check.
            set { equality = value ?? Collections.AnyEqualityComparer<T>.Default; }
        }

        /// <summary>
        /// <para>Reset to default.</para>
        /// </summary>
        /// <remarks>Source = None, will cause null value exception requests.</remarks>
        public virtual void Clear()
        {
            // Leaves Source at None, for which ProxyValue returns default(T) and ProxyHasValue
            // returns false. The notification fires even if the state was already cleared.
            function = null;
            constant = default(T);
            source = LiveValueSource.None;

            NotifyValueChanged();
        }

        protected void NotifyValueChanged()
        {
            // Handlers run in EventList order and receive the proxy itself. Nothing is raised
            // while silenced or when no handler is registered.
            if (silence > 0) return;
            if (valueChanged == null || valueChanged.Count < 1) return;
            //
            EventList<Action<IReactiveLiveValue>>.InvokeEnumerator enumerator = valueChanged.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.current.Invoke(this);
            }
        }

        /// <summary>
        /// Mirrors ProxyValue's fallback chain. Constant mode looks only at the constant. Function
        /// mode also accepts the constant as a fallback. Live mode first asks the nested value,
        /// then falls back to the function or the constant. A non-nullable value-type constant is
        /// never null, so such proxies report a value in all three modes.
        /// </summary>
        protected static bool ProxyHasValue(LiveValueProxyBase<T> proxy, ILiveValue<T> live)
        {
            switch (proxy.Source)
            {

                case LiveValueSource.Constant:
                    {
                        return proxy.constant != null;
                    }

                case LiveValueSource.Function:
                    {
                        return proxy.function != null || proxy.constant != null;
                    }

                case LiveValueSource.Live:
                    {
                        if (live != null && live.HasValue) return true;
                        return proxy.function != null || proxy.constant != null;
                    }

                default:
                    {
                        return false;
                    }

            }
        }

        /// <summary>
        /// Resolves by Source, falling back step by step. Function uses the constant when the
        /// delegate is null. Live uses the nested value only if it reports HasValue, then the
        /// function, then the constant. Example: Source Live, a nested value without a value,
        /// Function null and Constant 3 return 3. Any other Source, None included, yields
        /// default(T).
        /// </summary>
        protected static T ProxyValue(LiveValueProxyBase<T> proxy, ILiveValue<T> live)
        {
            switch (proxy.Source)
            {

                case LiveValueSource.Constant:
                    {
                        return proxy.Constant;
                    }

                case LiveValueSource.Function:
                    {
                        Func<T> function = proxy.Function;
                        return function != null ? function.Invoke() : proxy.Constant;
                    }

                case LiveValueSource.Live:
                    {
                        if (live != null && live.HasValue) return live.GetValue();
                        Func<T> function = proxy.Function;
                        return function != null ? function.Invoke() : proxy.Constant;
                    }

                default:
                    {
                        return default(T);
                    }

            }
        }

    }

    /// <summary>
    /// Edit-time values. Closure locked.
    /// </summary>
    public class LiveValueProxy<T> : LiveValueProxyBase<T>, ILiveValue<T>, ILiveValueProxy<T>
    {
        /// <summary>
        /// Nested source that is read first in Live mode; SetLive refuses to let it point at this
        /// proxy.
        /// </summary>
        protected ILiveValue<T> live;

        public LiveValueProxy()
        { }

        object ILiveValue.Value
        {
            get { return ProxyValue(this, live); }
        }

        object ILiveValueProxy.Constant
        {
            get { return constant; }
            set
            {
                // The object is cast to T, so a wrong type throws InvalidCastException, and null
                // throws NullReferenceException when T is a value type. A notification follows
                // only when Property.Set reports a change.
                if (Property.Set(ref constant, (T)value)) NotifyValueChanged();
            }
        }

        object ILiveValueProxy.Function
        {
            get { return function; }
            set
            {
                // The as cast turns any object that is not a Func<T>, including a delegate of
                // another type, into null, which clears the function.
                if (Property.Set(ref function, value as Func<T>)) NotifyValueChanged();
            }
        }

        ILiveValue ILiveValueProxy.Live
        {
            get { return live; }
            set
            {
                // Goes through LiveValue.SetLive, which throws on a self-reference and returns
                // false for the same reference. A value that is not an ILiveValue<T> becomes null
                // and detaches the nested source.
                if (LiveValue.SetLive(this, ref live, value as ILiveValue<T>)) NotifyValueChanged();
            }
        }

        public T Value
        {
            get { return ProxyValue(this, live); }
        }

        public bool HasValue
        {
            get { return ProxyHasValue(this, live); }
        }

        public ILiveValue<T> Live
        {
            get
            {
                return live;
            }
            set
            {
                if (LiveValue.SetLive(this, ref live, value)) NotifyValueChanged();
            }
        }

        public override void Clear()
        {
            // The nested value is dropped before base.Clear, so handlers of the single
            // notification already see a fully reset proxy.
            live = null;
            base.Clear();
        }

        public static implicit operator T(LiveValueProxy<T> instnace)
        {
            // A null proxy converts to default(T) rather than throwing.
            return instnace != null ? instnace.Value : default(T);
        }

        bool ILiveValue.IsDynamic
        {
            get { return IsDynamic; }
        }

        T ILiveValueProxy<T>.Constant
        {
            get
            {
                return Constant;
            }
            set
            {
                Constant = value;
            }
        }

        Func<T> ILiveValueProxy<T>.Function
        {
            get
            {
                return Function;
            }
            set
            {
                Function = value;
            }
        }

        LiveValueSource ILiveValueProxy.Source
        {
            get
            {
                return Source;
            }
            set
            {
                Source = value;
            }
        }
    }

    /// <summary>
    /// Convert value on the fly.
    /// </summary>
    public class LiveConverter<TSource, TResult> : ILiveValue<TResult>
    {
        /// <summary>
        /// Runs conversion on the wrapped value at every read. HasValue comes straight from the
        /// wrapped instance, and IsDynamic is always true. LiveValue.Convert builds one only for a
        /// non-null source.
        /// </summary>
        protected ILiveValue<TSource> live;
        protected Func<TSource, TResult> conversion;

        public LiveConverter(ILiveValue<TSource> instance, Func<TSource, TResult> conversion)
        {
            this.live = instance;
            this.conversion = conversion;
        }

        object ILiveValue.Value
        {
            get { return conversion(live.Value); }
        }

        public bool HasValue
        {
            get { return live.HasValue; }
        }

        public bool IsDynamic
        {
            get { return true; }
        }

        public ILiveValue<TSource> Live
        {
            get { return live; }
        }

        public TResult Value
        {
            get { return conversion(live.Value); }
        }

        public void ClearValues()
        {
        }
    }

    /// <summary>
    /// Factories and extension methods that read live values with null handling and switch proxies
    /// between sources.
    /// </summary>
    public static class LiveValue
    {
        public static ConstantValue<T> Create<T>(T constant)
        {
            return new ConstantValue<T>(constant);
        }

        public static FunctionValue<T> Create<T>(Func<T> function)
        {
            return new FunctionValue<T>(function);
        }

        /// <summary>
        /// Function mode counts as dynamic even with a null delegate, and Live mode only while a
        /// nested value is attached. None and Constant never count, and a null proxy is not
        /// dynamic.
        /// </summary>
        public static bool IsDynamic(this ILiveValueProxy instance)
        {
            if (instance == null) return false;

            switch (instance.Source)
            {

                case LiveValueSource.None:
                case LiveValueSource.Constant:
                    {
                        return false;
                    }

                case LiveValueSource.Function:
                    {
                        return true;
                    }

                case LiveValueSource.Live:
                    {
                        return instance.Live != null;
                    }

                default:
                    {
                        return false;
                    }

            }
        }

        //---     GET     ---//
        //  get value object
        public static object GetValueObject(this ILiveValue instance, object defaultValue = null)
        {
            // Returns Value whenever the instance exists, without consulting HasValue.
            return instance != null ? instance.Value : defaultValue;
        }

        //  try get value object
        public static bool TryGetValueObject(this ILiveValue instance, out object value)
        {
            // Succeeds for any non-null instance, even one whose HasValue is false, unlike
            // TryGetValue<T> below.
            if (instance == null) { value = null; return false; }
            value = instance.Value; return true;
        }

        //  get value
        public static T GetValue<T>(this ILiveValue<T> instance, [Optional] T defaultValue)
        {
            // An omitted defaultValue is default(T). HasValue is not consulted, so an unset
            // ConstantStruct still throws here.
            return instance != null ? instance.Value : defaultValue;
        }

        //  try get value
        public static bool TryGetValue<T>(this ILiveValue<T> instance, out T value)
        {
            // Succeeds only when the instance exists and reports HasValue; otherwise the value is
            // default(T) and the result is false.
            if (instance != null && instance.HasValue)
            {
                value = instance.Value; return true;
            }
            else
            {
                value = default(T); return false;
            }
        }

        //---     SOURCE STATE     ---//

        //  clear values
        public static ILiveValueProxy UseNone(this ILiveValueProxy instance)
        {
            // Clear leaves a proxy on Source None, and the same instance is returned for chaining.
            if (instance == null) return null;
            instance.Clear();
            return instance;
        }

        //  set constant
        public static bool UseConstant<T>(this ConstantValue<T> instance, T constant)
        {
            if (instance == null) return false;
            // These constant holders raise no events, so the write is direct; the result is false
            // only for a null instance.
            instance.Value = constant;
            return true;
        }

        //  set constant
        public static bool UseConstant<T>(this ConstantStruct<T> instance, T constant)
            where T : struct
        {
            if (instance == null) return false;
            instance.Value = constant;
            return true;
        }

        //  set constant
        public static bool UseConstant<T>(this ILiveValueProxy<T> instance, T constant, bool clear = false)
        {
            // Example: a reactive proxy in Live mode with Silence 0 gets UseConstant(5). Silence
            // goes to 1, Source becomes Constant and Constant becomes 5 without notifying, then
            // Silence returns to 0 and one notification fires. Without clear, the earlier function
            // and nested value stay attached and are used again if Source is switched back.
            if (instance == null) return false;

            // A proxy that is not reactive is not silenced, so each setter below behaves as it
            // does on its own.
            IReactiveLiveValue boxShell = instance as IReactiveLiveValue;
            if (boxShell != null) boxShell.Silence++;
            if (clear) instance.Clear();

            instance.Source = LiveValueSource.Constant;
            instance.Constant = constant;

            if (boxShell != null) boxShell.Silence--;
            return true;
        }

        //  set function
        public static bool UseFunction<T>(this ILiveValueProxy<T> instance, Func<T> function, bool clear = false)
        {
            if (instance == null) return false;

            IReactiveLiveValue boxShell = instance as IReactiveLiveValue;
            if (boxShell != null) boxShell.Silence++;
            if (clear) instance.Clear();

            instance.Source = LiveValueSource.Function;
            instance.Function = function;

            if (boxShell != null) boxShell.Silence--;
            return true;
        }

        //  set live
        public static bool UseLive<T>(this ILiveValueProxy<T> instance, ILiveValue<T> value, bool clear = false)
        {
            if (instance == null) return false;

            IReactiveLiveValue boxShell = instance as IReactiveLiveValue;
            if (boxShell != null) boxShell.Silence++;
            if (clear) instance.Clear();

            instance.Source = LiveValueSource.Live;
            instance.Live = value;

            if (boxShell != null) boxShell.Silence--;
            return true;
        }

        //---     Source Type     ---//

        //  set constant
        public static bool UseConstantAs<T>(this ILiveValueProxy instance, T constant, bool clear = false)
        {
            if (instance == null) return false;

            // The typed interface keeps the value as T. Otherwise the object-typed Constant is
            // used, and in a LiveValueProxy<U> that setter casts to U and can throw for an
            // incompatible type.
            ILiveValueProxy<T> typedProxy = instance as ILiveValueProxy<T>;
            IReactiveLiveValue boxShell = instance as IReactiveLiveValue;
            if (boxShell != null) boxShell.Silence++;
            if (clear) instance.Clear();

            instance.Source = LiveValueSource.Constant;
            if (typedProxy != null) typedProxy.Constant = constant;
            else instance.Constant = constant;

            if (boxShell != null) boxShell.Silence--;
            return true;
        }

        //  get live or set instance
        public static T UseLiveAs<T>(this ILiveValueProxy instance)
            where T : class, ILiveValue, new()
        {
            // Keeps an existing nested value of type T, otherwise attaches a new T, and always
            // switches Source to Live. The instance is returned so the caller can configure it.
            if (instance == null) return null;

            IReactiveLiveValue boxShell = instance as IReactiveLiveValue;
            if (boxShell != null) boxShell.Silence++;

            instance.Source = LiveValueSource.Live;

            T liveInstance = instance.Live as T;
            if (liveInstance == null) instance.Live = liveInstance = new T();

            if (boxShell != null) boxShell.Silence--;
            return liveInstance;
        }

        //  get live or set instance
        public static T LiveAs<T>(this ILiveValueProxy instance)
            where T : class, ILiveValue, new()
        {
            // Works like UseLiveAs but leaves Source untouched and does not silence, so attaching
            // a new instance can notify at once.
            if (instance == null) return null;

            T liveInstance = instance.Live as T;
            if (liveInstance == null) instance.Live = liveInstance = new T();
            return liveInstance;
        }

        //---     Misc     ---//

        //  chain converter
        public static ILiveValue<TResult> Convert<TSource, TResult>(this ILiveValue<TSource> instance, Func<TSource, TResult> converter)
        {
            // A null source yields null instead of a converter.
            return instance != null ? new LiveConverter<TSource, TResult>(instance, converter) : null;
        }

        //  Check closed ling and set reference
        public static bool SetLive<T>(this ILiveValueProxy instnace, ref T field, T value) where T : class
        {
            // Compares by reference against the proxy itself and throws before the field is
            // touched. It returns true only when the field actually changes and leaves
            // notification to the caller.
            if (value == instnace) throw new ArgumentException("ILiveValueProxy can't reference self!"); 
            if (field == value) return false;
            field = value;
            return true;
        }

    }

}
