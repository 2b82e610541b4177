using System;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace BRARIMEX {
  public class FactArchetypeBase {
    public readonly int errorCode;
    public readonly object scope;
    public readonly object error;

    public FactArchetypeBase(object scope, int errorCode, object error = null) {
      this.scope = scope;
      this.errorCode = errorCode;
      this.error = error;
    }

    [Conditional("DEBUG")]
    protected void AssertFactMatch(Fact fact) {
    }

    public static implicit operator FactID(FactArchetypeBase archetype) {
      return new FactID(archetype.scope, archetype.errorCode);
    }
  }

  public class FactArchetype: FactArchetypeBase {
    public FactArchetype(object scope, int errorCode, object error = null): base(scope, errorCode, error) {
    }

    [NotNull]
    public Fact Custom(object userError) {
      return new Fact(scope, errorCode, userError ?? error, null);
    }

    [NotNull]
    public Fact Custom(object userError, object userData) {
      return new Fact(scope, errorCode, userError ?? error, userData);
    }

    [NotNull]
    public Fact UserData(object userData) {
      return new Fact(scope, errorCode, error, userData);
    }

    [NotNull]
    public static implicit operator Fact(FactArchetype archetype) {
      return new Fact(archetype.scope, archetype.errorCode, archetype.error, null);
    }
  }

  public class FactArchetype<T>: FactArchetypeBase {
    public FactArchetype(object scope, int errorCode, object error = null): base(scope, errorCode, error) {
    }

    [NotNull]
    public Fact Custom(object userError, T userData) {
      return new Fact(scope, errorCode, userError ?? error, userData);
    }

    [NotNull]
    public Fact UserData(T userData) {
      return new Fact(scope, errorCode, error, userData);
    }

    [CanBeNull]
    public T UserDara([NotNull] Fact fact) {
      if (fact.userData == null) {
        return default(T);
      }

      return (T)fact.userData;
    }

    [NotNull]
    public static implicit operator Fact(FactArchetype<T> archetype) {
      return new Fact(archetype.scope, archetype.errorCode, archetype.error, null);
    }
  }

  public struct FactID {
    [NotNull]
    public static readonly FactID DEFAULT = default(FactID);

    [CanBeNull]
    public readonly object scope;

    public readonly int errorCode;
    public readonly int hashCode;

    public FactID(object scope, int errorCode) {
      this.errorCode = errorCode;
      this.scope = scope;

      this.hashCode = HashUtils.GetHashCode(scope, errorCode);
    }

    /// <summary>
    /// for internal usage
    /// </summary>
    public sealed class Comparer: IEqualityComparer<FactID> {
      [NotNull]
      public static readonly Comparer Default = new Comparer();

      public bool Equals(FactID x, FactID y) {
        return x.hashCode == y.hashCode &&
               x.errorCode == y.errorCode &&
               Object.Equals(x.scope, y.scope);
      }

      public int GetHashCode(FactID x) {
        return x.GetHashCode();
      }
    }
  }

  public class FactMap {
    [NotNull]
    protected readonly Dictionary<FactID, ArraySize<FactCallback>> callbacksByFact;

    [NotNull]
    protected static readonly FactInvokersCache InvokersCache = new FactInvokersCache();

    public FactMap() {
      callbacksByFact = new Dictionary<FactID, ArraySize<FactCallback>>(FactID.Comparer.Default);
    }

    public void Dispatch([NotNull] Fact fact) {
      if (callbacksByFact.Count < 1) {
        return;
      }

      ArraySize<FactCallback> callbacks;
      var errorID = new FactID(fact.scope, fact.errorCode);
      if (callbacksByFact.TryGetValue(errorID, out callbacks)) {
        Invoke(fact, callbacks);
      }

      if (errorID.scope != null) {
        errorID = new FactID(errorID.scope, 0);
        if (callbacksByFact.TryGetValue(errorID, out callbacks)) {
          Invoke(fact, callbacks);
        }
      }

      if (callbacksByFact.TryGetValue(FactID.DEFAULT, out callbacks)) {
        Invoke(fact, callbacks);
      }
    }

    public void Map([NotNull] FactArchetype archetype, [NotNull] Action action) {
      Add(archetype, new FactCallback { callback = action, invoker = InvokersCache.GetInvoker(action) });
    }

    public void Map([NotNull] FactArchetype archetype, [NotNull] Action<Fact> action) {
      Add(archetype, new FactCallback { callback = action, invoker = InvokersCache.GetInvoker(action) });
    }

    public void Map<T>([NotNull] FactArchetype<T> archetype, [NotNull] Action<Fact, T> action) {
      Add(archetype, new FactCallback { callback = action, invoker = InvokersCache.GetInvoker(action) });
    }

    public void MapScope([NotNull] FactScope scope, [NotNull] Action action) {
      Add(new FactID(scope.identity, 0), new FactCallback { callback = action, invoker = InvokersCache.GetInvoker(action) });
    }

    public void MapScope([NotNull] FactScope scope, [NotNull] Action<Fact> action) {
      Add(new FactID(scope.identity, 0), new FactCallback { callback = action, invoker = InvokersCache.GetInvoker(action) });
    }

    public void MapAny([NotNull] Action action) {
      Add(default(FactID), new FactCallback { callback = action, invoker = InvokersCache.GetInvoker(action) });
    }

    public void MapAny([NotNull] Action<Fact> action) {
      Add(default(FactID), new FactCallback { callback = action, invoker = InvokersCache.GetInvoker(action) });
    }

    protected void Add(FactID key, FactCallback callback) {
      ArraySize<FactCallback> callbacks;
      callbacksByFact.TryGetValue(key, out callbacks);
      Arrays.Add(ref callbacks.array, ref callbacks.size, callback);
      callbacksByFact[key] = callbacks;
    }

    private static void Invoke(Fact fact, ArraySize<FactCallback> callbacks) {
      for (int i = 0; i < callbacks.size; i++) {
        callbacks.array[i].invoker(callbacks.array[i].callback, fact);
      }
    }

    protected class FactInvokersCache {
      [NotNull]
      protected readonly Action<object, Fact> actionInvoker;

      [NotNull]
      protected readonly Action<object, Fact> actionFactInvoker;

      [NotNull]
      protected Dictionary<Type, Action<object, Fact>> cache;

      public FactInvokersCache() {
        cache = new Dictionary<Type, Action<object, Fact>>();
        actionInvoker = ActionInvoker;
        actionFactInvoker = ActionFactInvoker;
      }

      public Action<object, Fact> GetInvoker(Action action) {
        return actionInvoker;
      }

      public Action<object, Fact> GetInvoker(Action<Fact> action) {
        return actionFactInvoker;
      }

      public Action<object, Fact> GetInvoker<T>(Action<Fact, T> action) {
        Action<object, Fact> invoker;
        if (cache.TryGetValue(typeof(T), out invoker)) {
          return invoker;
        }
#if NETFX_CORE
        cache[typeof(T)] = invoker = (callback, fact) => (callback as Action<Fact, T>).Invoke(fact, (T)fact.userData) ;
#else
        cache[typeof(T)] = invoker = delegate(object callback, Fact fact) { (callback as Action<Fact, T>).Invoke(fact, (T)fact.userData); };
#endif
        return invoker;
      }

      private static void ActionInvoker(object callback, Fact fact) {
        (callback as Action).Invoke();
      }

      private static void ActionFactInvoker(object callback, Fact fact) {
        (callback as Action<Fact>).Invoke(fact);
      }
    }

    protected struct FactCallback {
      [NotNull]
      public object callback;

      [NotNull]
      public Action<object, Fact> invoker;
    }
  }
}
