using System;
using System.Runtime.InteropServices;

namespace BRARIMEX {
    /// <summary>
    /// A <see langword="struct"/> that represents value or an error/exception.
    /// <para>This utilizes nullability to determine if a value is available and if not then an error may be.</para>
    /// </summary>
    [Serializable]
    public struct Result<T> : INullable, IResult, IResult<T>, IOptional<T>, IValue<T>, IVolatile<T>, IEquatable<T>, IEquatable<Result<T>> {

        #region Properties
        
        /// <summary>
        /// Result holding the default value of <typeparamref name="T"/>.
        /// </summary>
        /// <value>The default.</value>
        public static Result<T> Default {
            get { 
                // Goes through the implicit conversion from T, so this has a value (the default of
                // T) and no error.
                return default(T);
            }
        }
        
        public static Result<T> Null {
            get {
                // Goes through the implicit conversion from Exception, so this result has no value
                // and Value will throw.
                return new NullReferenceException("Value is not set!");
            }
        }
        
        
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        /// <value><inheritdoc /></value>
        public bool HasValue {
            get {
                // Presence is decided only by the error field, so a result wrapping a null or
                // default T still counts as having a value.
                return _error == null;
            }
        }
        
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        /// <value><inheritdoc /></value>
        public Exception Error {
            get {
                return _error;
            }
        }
        
        /// <summary>
        /// <inheritdoc cref="IResult{T}.Value" />
        /// </summary>
        /// <value><inheritdoc cref="IResult{T}.Value" /></value>
        public T Value {
            get {
                // Reading without a value throws, and the stored error is attached as the inner
                // exception so the original cause is kept.
                if ( !HasValue )
                    throw new InvalidOperationException( "No value available.", Error );
                
                return _value;
            }
        }
        
        #endregion
        
        #region Methods
        
        
        
        /// <inheritdoc />
        public bool TryGetValue(out T value, [Optional] T defaultValue) {
            // The out value is always written, as the supplied default value, when there is no value.
            if ( HasValue ) {
                value = _value;
                return true;
            }
            
            value = defaultValue;
            return false;
        }
        
        
        #region Equatability
        
        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(T other) {
            // A result holding an error never equals a bare value, even when T's default is the
            // value compared.
            return HasValue && System.Collections.Generic.EqualityComparer<T>.Default.Equals(_value, other);
        }
        
        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(Result<T> other) {
            // Two results match only when they hold the same error instance, not merely equal
            // errors, and values that compare equal under the default comparer of T.
            return Exception.ReferenceEquals(Error, other.Error) && System.Collections.Generic.EqualityComparer<T>.Default.Equals(_value, other._value);
        }

        #endregion
        
        #region Internal Structure
        
        readonly T _value;

        readonly Exception _error;
        
        #endregion
        
        #endregion
        
        #region Constructors
        
        /// <summary>
        /// Result struct that represents an result.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <seealso cref="Result{T}"/>
        public Result(T value) {
            _value = value;
            _error = null;
        }
        
        /// <summary>
        /// Constructor which assigns an error instead.
        /// <para>This constructor will automatically assume an error has occured!</para>
        /// </summary>
        /// <param name="error">Error.</param>
        /// <seealso cref="Result{T}" />
        public Result(Exception error) {
            _value = default(T);
            _error = error;
        }
        #endregion
        
        #region OBJ Overrides
        
        /// <summary>
        /// Gets a hash code generated by the <see cref="Value" /> type if <see cref="HasValue" />, otherwise the hash code provided by the <see cref="Exception" /> generated hash code.
        /// </summary>
        /// <returns>A hash code uniquely identifying this object in some way.</returns>
        public override int GetHashCode() {
            // Equal values give equal hashes, which matches Equals; for errors the exception's own
            // hash is used, in line with the reference check in Equals.
            return HasValue ? System.Collections.Generic.EqualityComparer<T>.Default.GetHashCode( Value ) : Error.GetHashCode();
        }
        
        public override bool Equals(object obj) {
            // An Exception argument is first wrapped as an error result, so it matches only when
            // this result holds that same exception instance.
            return obj is Result<T> && Equals((Result<T>)obj) || obj is T && Equals((T)obj) || obj is Exception && Equals((Result<T>)((Exception)obj));
        }
        

        public override string ToString() {
            if ( HasValue ) {
                // Interpolation turns a null value into an empty string rather than throwing.
                return $"{_value}";
            }
            else {
                // Shows the error type name only, for example "Result<NullReferenceException>",
                // not its message.
                return $"Result<{Error.GetType().Name}>";
            }
        }
        #endregion
        
        #region Operators
        
        /// <summary>
        /// Conversion operator from <see cref="Result{T}"/> to <typeparamref name="T"/>.  
        /// </summary>
        /// <param name="result">The result to convert to <typeparamref name="T"/>.</param>
        public static explicit operator T(Result<T> result) {
            if (result.HasValue)
                return result.Value;
            
            // Rethrows the stored exception itself, which resets its stack trace to this point.
            throw result.Error;
        }
        
        /// <summary>
        /// Conversion operator from <typeparamref name="T"/> to <see cref="Result{T}"/>.  
        /// </summary>
        /// <param name="value">The value to convert to <see cref="Result{T}"/>.</param>
        public static implicit operator Result<T>(T value) {
            return new Result<T>(value);
        }

        /// <summary>
        /// Conversion operator from <see cref="System.Exception"/> to <see cref="Result{T}"/>.  
        /// </summary>
        /// <param name="error">The error/exception to convert to <see cref="Result{T}"/>.</param>
        public static implicit operator Result<T>(Exception error) {
            return new Result<T>(error);
        }
        
        /// <summary>
        /// OR Operator (|)
        /// </summary>
        public static Result<T> operator |(Result<T> left, Result<T> right) {
            // Keeps the left side whenever it has a value, so a chain like a | b | c yields the
            // first result with a value, or the last one if none has.
            return left.HasValue ? left : right;
        }

        /// <summary>
        /// NOT Operator (!)
        /// </summary>
        public static bool operator !(Result<T> result) {
            return !result.HasValue;
        }

        /// <summary>
        /// TRUE Operator
        /// </summary>
        public static bool operator true(Result<T> result) {
            // Defining true and false lets a result stand in an if test and makes || short-circuit
            // through the | operator.
            return result.HasValue;
        }

        /// <summary>
        /// FALSE Operator
        /// </summary>
        public static bool operator false(Result<T> result) {
            return !result.HasValue;
        }
        
        #endregion
    }

}
