/*
 * Hands out shared scope objects keyed by an identity, and creates fact archetypes stamped with
 * that identity so facts raised through them can be told apart per scope.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace BRARIMEX {
  public class FactScope {
    [NotNull]
    private static readonly FactScope defaultScope;

    [NotNull]
    private static readonly Dictionary<object, FactScope> cache;

    public readonly object identity;

    public FactScope(object identity) {
      this.identity = identity;
    }

    static FactScope() {
      defaultScope = new FactScope(null);
      cache = new Dictionary<object, FactScope>();
    }

    /// <summary>
    /// Null maps to the shared default scope; any other identity gets one cached instance, so
    /// calling Require twice with the same identity returns the same object. Calling the
    /// constructor directly skips this cache.
    /// </summary>
    public static FactScope Require(object identity = null) {
      if (identity == null) {
        return defaultScope;
      }

      FactScope scope;
      if (cache.TryGetValue(identity, out scope)) {
        return scope;
      }

      scope = new FactScope(identity);
      cache[identity] = scope;
      return scope;
    }

    [NotNull]
    public void Archetype(int errorCode, out FactArchetype archetype, object error = null) {
      // The archetype comes back through the out parameter, bound to this scope's identity and the
      // given code.
      AssertUniqueError(errorCode);
      archetype = new FactArchetype(identity, errorCode, error);
    }

    [NotNull]
    public void Archetype<T>(int errorCode, out FactArchetype<T> archetype, object error = null) {
      AssertUniqueError(errorCode);
      archetype = new FactArchetype<T>(identity, errorCode, error);
    }

    [Conditional("DEBUG")]
    private void AssertUniqueError(int errorCode) {
    }

    public static implicit operator FactScope(Type identity) {
      return Require(identity);
    }
  }
}
