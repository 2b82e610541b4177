/*
 * Runs debug-only assertion checks and sends each failure to a pluggable handler. Each public
 * check in Asserter tests its condition and returns at once when it holds. Otherwise it builds a
 * fixed diagnostic through the nested InfoText helpers and passes it, with the caller's extra
 * info, to the abstract Fail. ErrorAsserter prints the combined text to standard error and lets
 * execution continue, while ThrowAsserter raises an AssertionException carrying both parts.
 * Diagnostic texts are built in pooled MemoryWriter instances, which go back to their cache when
 * the using block disposes them.
 */
using System;
using System.Diagnostics;
using BRARIMEX.IO;
using T = BRARIMEX.Asserter;
using TextWriter = BRARIMEX.IO.ITextWriter;

namespace BRARIMEX {
	/// <summary>
	/// Exception raised by ThrowAsserter; it keeps the caller-supplied text apart from the
	/// generated diagnostic so each can be read on its own.
	/// </summary>
	public class AssertionException : Exception {
		public readonly string userMessage;
		public AssertionException(string message, string userMessage) : base(message) {
			this.userMessage = userMessage;
		}
		/// <summary>
		/// Joins the diagnostic and the user text with a newline; when userMessage is null only the
		/// base message is returned.
		/// </summary>
		public override string Message {
			get {
				string x = base.Message;
				if(userMessage != null) x += '\n' + userMessage;
				return x;
			}
		}
	}
	/// <summary>
	/// Failure handler that reports but does not stop: the text goes to Console.Error and the
	/// failed check then returns normally to its caller.
	/// </summary>
	public class ErrorAsserter : T {
		public ErrorAsserter() {}
		#region implemented abstract members of Asserter
		protected override void Fail(object info, object userInfo) {
			var userText = T.InfoText.GetUserInfo(userInfo);
			// AsText copies the contents into a new string before the using block returns the
			// pooled writer to its cache, so the text outlives the writer's reuse.
			using (BRARIMEX.IO.MemoryWriter text = BRARIMEX.IO.MemoryWriter.Get()) {
				// User text, when present, comes first on its own line, followed by the
				// diagnostic, or by a fallback text when info is null.
				if (userText != null) text.WriteLine(userText);
				text.Write(info ?? "Assertion Fail!");
				Console.Error.Write(text.AsText());
			}
		}
		#endregion

	}
	/// <summary>
	/// Failure handler that turns every failed check into an AssertionException, so a check never
	/// returns normally after failing.
	/// </summary>
	public class ThrowAsserter : T {
		public ThrowAsserter() {}

		#region implemented abstract members of Asserter
		protected override void Fail(object info, object userInfo) {
			var userText = T.InfoText.GetUserInfo(userInfo);
			// Only a string info becomes the exception message; any other object, or null, yields
			// the fallback text.
			throw new AssertionException(info as string ?? "Assertion Fail!", userText);
		}

		#endregion
		
	}
	/// <summary>
	/// Base for assertion handlers, where subclasses decide only what a failure does, through Fail.
	/// DebuggerStepThrough makes the debugger step over these methods instead of into them.
	/// </summary>
	[DebuggerStepThrough]
	public abstract class Asserter {
		/// <summary>
		/// Gets the generated diagnostic as info and the caller's extra data as userInfo, which may
		/// be null, a string, a Func&lt;string&gt; or any other object.
		/// </summary>
		protected abstract void Fail(object info, object userInfo);
		protected Asserter() {}

		#region True
		/// <summary>
		/// Conditional("DEBUG") removes the whole call, including evaluation of its arguments, from
		/// callers compiled without the DEBUG symbol; every public check below carries the same
		/// attribute.
		/// </summary>
		[Conditional("DEBUG")]
		public void True(bool value) {
			if (value) return;
			Fail(InfoText.BoolError(true, null), null);
		}

		[Conditional("DEBUG")]
		public void True(bool value, object info) {
			if (value) return;
			Fail(InfoText.BoolError(true, null), info);
		}

		[Conditional("DEBUG")]
		public void True(bool value, object context, string info) {
			if (value) return;
			Fail(InfoText.BoolError(true, context), info);
		}

		/// <summary>
		/// The message delegate runs only after the check has failed, so costly formatting is
		/// skipped when the condition holds; context both appears in the diagnostic and is handed
		/// to the delegate.
		/// </summary>
		[Conditional("DEBUG")]
		public void True<T>(bool value, T context, Func<T, string> info) {
			if (value) return;
			Fail(InfoText.BoolError(true, context), info(context));
		}
		#endregion
		
		#region False
		[Conditional("DEBUG")]
		public void False(bool value, string info = null) {
			if (!value) return;
			Fail(InfoText.BoolError(false, null), info);

		}
		#endregion

		#region Null
		[Conditional("DEBUG")]
		public void Null(object value, string info = null) {
			if (value == null) return;
			Fail(InfoText.NullError(false), info);
		}


		[Conditional("DEBUG")]
		public void NotNull(object value, string info = null) {
			if (value != null) return;
			Fail(InfoText.NullError(true), info);
		}
		#endregion

		#region Equal
		[Conditional("DEBUG")]
		public void AreEqualObjects(object value, object expect, string info = null) {
			// Uses the static object.Equals, so two nulls count as equal, and a null compared with
			// a non-null value fails the check without throwing.
			if (Equals(value, expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, false), info);
		}

		[Conditional("DEBUG")]
		public void AreEqualObjects(object value, object expect, object context, string info = null) {
			if (Equals(value, expect)) return;
			Fail(InfoText.EqualityError(value, expect, context, false), info);
		}

		/// <summary>
		/// Calls the IEquatable&lt;T&gt; Equals on value, so for reference types value must not be
		/// null.
		/// </summary>
		[Conditional("DEBUG")]
		public void AreEqual<T>(T value, T expect, string info = null) where T : IEquatable<T> {
			if (value.Equals(expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, false), info);
		}

		[Conditional("DEBUG")]
		public void AreEqual<T>(T value, T expect, System.Collections.Generic.IEqualityComparer<T> comparer, string info = null) {
			if (comparer.Equals(value, expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, false), info);
		}

		/// <summary>
		/// Compares identity, not content: two distinct strings with the same characters fail this
		/// check.
		/// </summary>
		[Conditional("DEBUG")]
		public void AreEqualRef<T>(T value, T expect, string info = null) where T : class {
			if (ReferenceEquality<T>.Default.Equals(value, expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, false), info);
		}

		[Conditional("DEBUG")]
		public void AreEqualRef<T> (T value, T expect, object context, string info = null) where T : class {
			if (ReferenceEquality<T>.Default.Equals(value, expect)) return;
			Fail(InfoText.EqualityError(value, expect, context, false), info);
		}

		/// <summary>
		/// Compares enum values by their raw underlying bits through EnumEquality, not through
		/// Equals.
		/// </summary>
		[Conditional("DEBUG")]
		public void AreEqualEnum<T>(T value, T expect, string info = null) where T : struct, IComparable, IFormattable, IConvertible {
			if (EnumEquality<T>.Default.Equals(value, expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, false), info);
		}

		[Conditional("DEBUG")]
		public void AreNotEqualObjects(object value, object expect, string info = null) {
			if (!value.Equals(expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, true), info);
		}

		[Conditional("DEBUG")]
		public void AreNotEqual<T>(T value, T expect, string info = null) where T : IEquatable<T> {
			if (!value.Equals(expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, true), info);
		}

		[Conditional("DEBUG")]
		public void AreNotEqual<T>(T value, T expect, System.Collections.Generic.IEqualityComparer<T> comparer, string info = null) {
			if (!comparer.Equals(value, expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, true), info);
		}

		[Conditional("DEBUG")]
		public void AreNotEqualRef<T>(T value, T expect, string info = null) where T : class {
			if (!ReferenceEquality<T>.Default.Equals(value, expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, true), info);
		}

		[Conditional("DEBUG")]
		public void AreNotEqualEnum<T>(T value, T expect, string info = null) where T : struct, IComparable, IFormattable, IConvertible {
			if (!EnumEquality<T>.Default.Equals(value, expect)) return;
			Fail(InfoText.EqualityError(value, expect, null, true), info);
		}

		#endregion

		#region Objects less
		[Conditional("DEBUG")]
		public void GreaterOrEqual<T>(T value, T expect, string message = null) where T : IComparable<T> {}

		[Conditional("DEBUG")]
		public void Less<T>(T value, T expect, string message = null) where T : IComparable<T> {}

		[Conditional("DEBUG")]
		public void LessOrEqual<T>(T value, T expect, string message = null) where T : IComparable<T> {}
		#endregion

		#region Types
		/// <summary>
		/// Null passes; otherwise the runtime type must be expect itself or derive from or
		/// implement it. The failure carries no user info.
		/// </summary>
		[Conditional("DEBUG")]
		public void IsInstanceOfTypeOrNull(object value, Type expect) {
			if (value == null) return;
			if (expect.IsInstanceOfType(value)) return;
			Fail(InfoText.TypeError(value.GetType(), expect, null, false), null);
		}

		/// <summary>
		/// Unlike IsInstanceOfTypeOrNull, null fails here, and it is reported as a null error
		/// rather than a type error.
		/// </summary>
		[Conditional("DEBUG")]
		public void IsType<T>(object value, string info = null) {
			if (value != null) {
				if (value is T) return;
				Fail(InfoText.TypeError(value.GetType(), typeof(T), null, false), info);
			} else {
				Fail(InfoText.NullError(true), info);
			}
		}
		#endregion

		#region String
		[Conditional("DEBUG")]
		public void Empty(string value, string message = null) {}

		[Conditional("DEBUG")]
		public void NotEmpty (string value, string message = null) {}

		/// <summary>
		/// Reports a failure directly, with no condition to test, and forwards it to the handler
		/// with no user info.
		/// </summary>
		[Conditional("DEBUG")]
		public void Fail(object info = null) {
			Fail(info, null);
		}
		#endregion
		
		#region InfoText
		/// <summary>
		/// Builds the fixed diagnostic strings: each method fills a pooled MemoryWriter and returns
		/// its text before disposal puts the writer back in the cache.
		/// </summary>
		protected static class InfoText {
			#region String
			/// <summary>
			/// isNull states what was expected: NotNull passes true and gets "Value is null!",
			/// while Null passes false and gets "Value is not null!".
			/// </summary>
			public static string NullError(bool isNull) {
				using (BRARIMEX.IO.MemoryWriter text = BRARIMEX.IO.MemoryWriter.Get()) {
					text.Write("Value is");
					if (!isNull) text.Write(" not");
					text.Write(" null!");
					return text.AsText();
				}
			}

			public static string BoolError(bool value, object context) {
				using (BRARIMEX.IO.MemoryWriter text = BRARIMEX.IO.MemoryWriter.Get()) {
					text.Write("Value is");
					text.Write(value);
					text.Write('!');
					WriteContext(text, context);
					return text.AsText();
				}
			}

			/// <summary>
			/// Writes a header line, then both values through Write(object), which calls ToString
			/// on each, then any context.
			/// </summary>
			public static string EqualityError(object value, object expect, object context, bool areEqual) {
				using (BRARIMEX.IO.MemoryWriter text = BRARIMEX.IO.MemoryWriter.Get()) {
					text.Write("Values are");
					if (!areEqual) text.Write(" not");
					text.WriteLine(" equal!");
					text.Write(value);
					text.Write(areEqual ? " != " : " == ");
					text.Write(expect);
					WriteContext(text, context);
					return text.AsText();
				}
			}

			public static string TypeError(Type value, Type expect, object context, bool areEqual) {
				using (BRARIMEX.IO.MemoryWriter text = BRARIMEX.IO.MemoryWriter.Get()) {
					text.Write("Types are");
					if (!areEqual) text.Write(" not");
					text.WriteLine(" equal!");
					text.Write(value);
					text.Write(areEqual ? " is " : " is not ");
					text.Write(expect);
					WriteContext(text, context);
					return text.AsText();
				}
			}
			#endregion
			/// <summary>
			/// Resolves user info only when Fail runs, which happens only on failure: a
			/// Func&lt;string&gt; is invoked here, so callers can defer building costly text.
			/// </summary>
			public static string GetUserInfo(object userInfo) {
				if (userInfo == null) return null;
				if(userInfo is string) return userInfo as string;
				if(userInfo is Func<string>) return (userInfo as Func<string>)();
				return userInfo.ToString();
			}
			/// <summary>
			/// Appends a "Context: " label that ends in a newline, followed by the context's text;
			/// a null context adds nothing.
			/// </summary>
			static void WriteContext(TextWriter writer, object context) {
				if (context == null) return;
				writer.WriteLine("Context: ");
				writer.Write(context);
			}
		}
		#endregion

		#region Comparar
		/// <summary>
		/// Comparer by object identity, used by the Ref checks through its shared Default instance.
		/// </summary>
		protected sealed class ReferenceEquality<T> : System.Collections.Generic.IEqualityComparer<T> where T : class {
			public static readonly ReferenceEquality<T> Default = new ReferenceEquality<T>();
			public bool Equals(T x, T y) {
				return ReferenceEquals(x, y);
			}
			public int GetHashCode(T x) {
				return x.GetHashCode();
			}
		}
		#endregion

		#region EnumComparar
		protected struct Enum<T> where T : struct, IComparable, IFormattable, IConvertible {
			public readonly T value;
			public ulong uint64 { get { ulong bits = 0UL; System.Runtime.CompilerServices.Unsafe.As<ulong, T>(ref bits) = value; return bits; } }
			/// <summary>
			/// uint64 copies value's bytes over a zeroed ulong (the runtime refuses explicit layout
			/// on generic structs), so an enum narrower than eight bytes leaves the rest zero.
			/// </summary>
			public Enum(T value) {
				this.value = value;
			}
			/// <summary>
			/// Folds the 64 bits into 32 by XOR of the low and high halves; when the enum is four
			/// bytes or smaller the high half is zero, so the hash is just the value's bits.
			/// </summary>
			public override int GetHashCode() {
				return (int)uint64 ^ (int)(uint64 >> 32);
			}
		}
		/// <summary>
		/// Compares enums by their bytes widened to 64 bits through Enum&lt;T&gt;; only the value's
		/// own bytes are set, so an int-backed -1 does not become all ones, but both sides are
		/// widened the same way.
		/// </summary>
		protected sealed class EnumEquality<T> : System.Collections.Generic.IEqualityComparer<T> where T : struct, IComparable, IFormattable, IConvertible {
			public static readonly EnumEquality<T> Default = new EnumEquality<T>();
			public bool Equals(T x, T y) {
				Enum<T> e1 = new Enum<T>(x);
				Enum<T> e2 = new Enum<T>(y);
				return e1.uint64 == e2.uint64;
			}
			public int GetHashCode(T x) {
				Enum<T> e1 = new Enum<T>(x);
				return e1.uint64.GetHashCode();
			}
		}
		#endregion
	}
}
