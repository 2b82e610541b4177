using System;
using JetBrains.Annotations;

public static class ReflectionCompatibilityUtils {
#if UNITY_METRO
  public static bool IsEnum([NotNull] this Type type) {
    return type.IsEnum;
  }

  public static bool IsAbstract([NotNull] this Type type) {
    return type.IsAbstract;
  }

  public static bool IsInterface([NotNull] this Type type) {
    return type.IsInterface;
  }

  [CanBeNull]
  public static Type BaseType([NotNull] this Type type) {
    return type.BaseType;
  }
#else
  public static bool IsEnum([NotNull] this Type type){
    return type.IsEnum;
  }

  public static bool IsAbstract([NotNull] this Type type) {
    return type.IsAbstract;
  }

  public static bool IsInterface([NotNull] this Type type) {
    return type.IsInterface;
  }

  [CanBeNull]
  public static Type BaseType([NotNull] this Type type) {
    return type.BaseType;
  }

  public static bool IsValueType([NotNull] this Type type) {
    return type.IsValueType;
  }

  public static bool IsGenericType([NotNull] this Type type) {
    return type.IsGenericType;
  }
#endif
}
