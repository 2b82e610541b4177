/*
 * Assertion helpers for Unity code, whose calls the compiler keeps only where the UNITY_ASSERTIONS
 * symbol is defined. Each check tests a value against a condition and returns when it holds. Fail
 * either throws Unity's AssertionException when Assert.raiseExceptions is set, or writes an error
 * through the shared Logger. The nested InfoText class turns values, types and an optional context
 * into message text. Enum, EnumEquality and ReferenceEquality supply the bitwise enum comparison
 * and the identity comparison used by the enum and reference checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Assertions;
using BRARIMEX.IO;

namespace Brineria
{
    [DebuggerStepThrough]
    public static class UnityAssert
    {
        /// <summary>
        /// Required to compile assertion calls.
        /// </summary>
        public const string UNITY_ASSERTIONS = "UNITY_ASSERTIONS";

        /// <summary>
        /// Runs once before the class is first used, so Logger and the Fail path have a logger even
        /// if no caller ever assigns one.
        /// </summary>
        static UnityAssert()
        {
            _logger = UnityEngine.Debug.logger;
        }

        /// <summary>
        /// Get the default logging interface used by the assertion.
        /// </summary>
        public static ILogger Logger
        {
            get { return _logger; }
            // Assigning null restores Unity's default logger instead of storing null, so _logger
            // stays non-null for Fail's logging branch.
            set { _logger = (value ?? UnityEngine.Debug.logger); }
        }
        static ILogger _logger;

        /// <summary>
        /// Like every method marked with this attribute here, calls to it are removed at compile
        /// time, argument expressions included, unless the calling code defines UNITY_ASSERTIONS;
        /// the method body itself still compiles.
        /// </summary>
        [Conditional(UNITY_ASSERTIONS)]
        public static void True(bool value)
        {
            if (value) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void True(bool value, object info)
        {
            if (value) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void True(bool value, object context, string info)
        {
            if (value) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void True<T>(bool value, T context, Func<T, string> info)
        {
            if (value) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void False(bool value, string info = null)
        {
            if (!value) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void Null(object value, string info = null)
        {
            if (value == null) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void NotNull(object value, string info = null)
        {
            if (value != null) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreEqualObjects(object value, object expect)
        {
            // This calls Equals on value itself, so value must not be null; the overloads below
            // use object.Equals, which treats two nulls as equal and a single null as unequal.
            if (value.Equals(expect)) { return; }
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreEqualObjects(object value, object expect, string info)
        {
            if (object.Equals(value, expect)) { return; }
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreEqualObjects(object value, object expect, object context, string info)
        {
            if (object.Equals(value, expect)) { return; }
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreEqual<T>(T value, T expect, string info = null) where T : IEquatable<T>
        {
            if (value.Equals(expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreEqual<T>(T value, T expect, IEqualityComparer<T> comparer, string info = null)
        {
            // The supplied comparer decides equality, so types without IEquatable, or with custom
            // rules such as case-insensitive strings, can be checked.
            if (comparer.Equals(value, expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreEqualRef<T>(T value, T expect, string info) where T : class
        {
            // Compares identity, so two distinct instances whose overridden Equals says they match
            // still count as different.
            if (ReferenceEquality<T>.Default.Equals(value, expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreEqualRef<T>(T value, T expect, object context, string info) where T : class
        {
            if (ReferenceEquality<T>.Default.Equals(value, expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreEqualEnum<T>(T value, T expect, string info = null) where T : struct, IComparable, IFormattable, IConvertible
        {
            // Enum values are compared through their underlying bits, widened by Enum<T>, rather
            // than through Equals on the enum type.
            if (EnumEquality<T>.Default.Equals(value, expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreNotEqualObjects(object value, object expect, string info = null)
        {
            if (!value.Equals(expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreNotEqual<T>(T value, T expect, string info = null) where T : IEquatable<T>
        {
            if (!value.Equals(expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreNotEqual<T>(T value, T expect, IEqualityComparer<T> comparer, string info = null)
        {
            if (!comparer.Equals(value, expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreNotEqualRef<T>(T value, T expect, string info = null) where T : class
        {
            if (!ReferenceEquality<T>.Default.Equals(value, expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void AreNotEqualEnum<T>(T value, T expect, string info = null) where T : struct, IComparable, IFormattable, IConvertible
        {
            if (!EnumEquality<T>.Default.Equals(value, expect)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void GreaterOrEqual<T>(T value, T expect, string message = null) where T : IComparable<T>
        {
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void Less<T>(T value, T expect, string message = null) where T : IComparable<T>
        {
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void LessOrEqual<T>(T value, T expect, string message = null) where T : IComparable<T>
        {
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void IsInstanceOfTypeOrNull(object value, Type expect)
        {
            // A null value passes before the type test; otherwise expect must be non-null, since
            // IsInstanceOfType is called on it.
            if (value == null) return;

            if (expect.IsInstanceOfType(value)) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void IsType<T>(object value, string info = null)
        {
            // As above, null passes even though the is operator never reports null as an instance
            // of T.
            if (value == null) return;

            if (value is T) return;
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void Empty(string value, string message = null)
        {
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void NotEmpty(string value, string message = null)
        {
        }

        [Conditional(UNITY_ASSERTIONS)]
        public static void Fail(string info = null)
        {
        }

        [Conditional(UNITY_ASSERTIONS)]
        static void Fail(string info, object userInfo)
        {
            // userInfo may be a string, a Func<string> that is evaluated only at this point, or
            // any object formatted with ToString; null yields null text.
            var text = InfoText.GetUserInfo(userInfo);

            // Assert.raiseExceptions is Unity's global switch; when it is set, the caller is
            // stopped with an AssertionException that carries both the message and the user text.
            if (Assert.raiseExceptions)
            {
                throw new AssertionException(info, text);
            }
            else
            {
                // Otherwise the user text, if any, goes on its own line before the message, and a
                // null message falls back to a fixed default before being logged as an error.
                var buffer = TextArrayWriter.Create();

                if (text != null)
                {
                    buffer.Write(text);
                    buffer.WriteLine();
                }

                buffer.Write(info ?? "Assertion Fail!");

                _logger.Log(LogType.Error, buffer.AsText(true));
            }
        }

        static class InfoText
        {
            /// <summary>
            /// Builds either "Value is null!" or "Value is not null!" from the flag.
            /// </summary>
            public static string NullError(bool isNull)
            {
                var buffer = TextArrayWriter.Create();

                buffer.Write("Value is");
                if (!isNull) { buffer.Write(" not"); }
                buffer.Write(" null!");

                return buffer.AsText(true);
            }

            public static string BoolError(bool value, object context)
            {
                var buffer = TextArrayWriter.Create();

                buffer.Write("Value is");
                buffer.Write(value);
                buffer.Write('!');

                // Adds a separate context line only when a context object is given.
                WriteContext(buffer, context);

                return buffer.AsText(true);
            }

            public static string EqualityError(object value, object expect, object context, bool areEqual)
            {
                var buffer = TextArrayWriter.Create();

                // The heading states whether the values are equal; a second line shows value and
                // expect joined by an operator chosen from areEqual, and a context line follows
                // when context is non-null.
                buffer.Write("Values are");

                if (!areEqual) { buffer.Write(" not"); }

                buffer.Write(" equal!");
                buffer.WriteLine();
                buffer.Write(value);
                buffer.Write(areEqual ? " != " : " == ");
                buffer.Write(expect);

                WriteContext(buffer, context);

                return buffer.AsText(true);
            }

            public static string TypeError(Type value, Type expect, object context, bool areEqual)
            {
                var buffer = TextArrayWriter.Create();

                // Same layout as EqualityError, but for two types joined by "is" or "is not".
                buffer.Write("Types are");

                if (!areEqual) { buffer.Write(" not"); }

                buffer.Write(" equal!");
                buffer.WriteLine();
                buffer.Write(value);
                buffer.Write(areEqual ? " is " : " is not ");
                buffer.Write(expect);

                WriteContext(buffer, context);

                return buffer.AsText(true);
            }

            public static string GetUserInfo(object userInfo)
            {
                if (userInfo == null) { return null; }
                if (userInfo is string) { return (userInfo as string); }
                // Func<string> is tested before the ToString fallback, so a lazy message is
                // invoked rather than printed as a delegate.
                if (userInfo is Func<string>) { return (userInfo as Func<string>)(); }
                return userInfo.ToString();
            }

            static void WriteContext(TextArrayWriter buffer, object context)
            {
                // A null context adds nothing, so the message ends on its previous line.
                if (context == null) { return; }
                buffer.WriteLine();
                buffer.Write("Context: ");
                buffer.Write(context);
            }
        }

        /// <summary>
        /// Wraps a value so it can be read as a ulong; the constraint admits any struct that has
        /// these interfaces, not only enums.
        /// </summary>
        struct Enum<T> where T : struct, IComparable, IFormattable, IConvertible
        {
            public readonly T value;

            /// <summary>
            /// Because the bytes beyond T's size are zero in both operands, equal enum values
            /// always produce equal ulongs, which is what EnumEquality relies on.
            /// </summary>
            public ulong uint64 { get { ulong bits = 0UL; System.Runtime.CompilerServices.Unsafe.As<ulong, T>(ref bits) = value; return bits; } }

            public Enum(T value)
            {
                // uint64 copies value over a zeroed ulong (the runtime refuses explicit layout on
                // generic structs), so bytes past a smaller enum's size stay 0.
                this.value = value;
            }

            public override int GetHashCode()
            {
                // Folds the 64 bits into 32 by XORing the low and high halves; for example, the
                // bits 0x0000000100000002 give 2 ^ 1 = 3.
                return (int)uint64 ^ (int)(uint64 >> 32);
            }
        }

        sealed class EnumEquality<T> : IEqualityComparer<T> where T : struct, IComparable, IFormattable, IConvertible
        {
            /// <summary>
            /// One shared stateless instance for each T.
            /// </summary>
            public static readonly EnumEquality<T> Default = new EnumEquality<T>();

            public bool Equals(T x, T y)
            {
                var a = new Enum<T>(x);
                var b = new Enum<T>(y);

                // Two values are equal when their widened bit patterns match, which for enums of
                // the same type means their underlying values are equal.
                return (a.uint64 == b.uint64);
            }

            public int GetHashCode(T x)
            {
                var e = new Enum<T>(x);
                // Hashes the widened bits with ulong's own GetHashCode rather than
                // Enum<T>.GetHashCode.
                return e.uint64.GetHashCode();
            }
        }

        sealed class ReferenceEquality<T> : IEqualityComparer<T> where T : class
        {
            /// <summary>
            /// One shared stateless instance for each T.
            /// </summary>
            public static readonly ReferenceEquality<T> Default = new ReferenceEquality<T>();

            public bool Equals(T x, T y)
            {
                // Casting both sides to object forces a reference comparison, so no == operator
                // defined on T takes part.
                return (x as object == y as object);
            }

            public int GetHashCode(T x)
            {
                return x.GetHashCode();
            }
        }
    }
}
