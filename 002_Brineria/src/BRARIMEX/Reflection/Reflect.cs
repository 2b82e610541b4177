/*
 * Pulls FieldInfo, PropertyInfo and MethodInfo out of lambda expressions and builds delegates from
 * reflected methods. The public GetField, GetProperty and GetMethod overloads only fix the
 * lambda's signature and pass its body to a private helper. That helper unwraps at most one unary
 * node, checks the member kind and throws ArgumentException on a mismatch. CreateDelegate wraps
 * Delegate.CreateDelegate, and CreateExtension compiles a lambda that calls an instance method
 * with the instance as its first argument. Reflect<TClass> fixes the class type for the
 * delegate-based GetMethod.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace BRARIMEX.Reflection
{
    public static class Reflect
    {
        public static FieldInfo GetField<TValue>(Expression<Func<TValue>> expression)
        {
            return GetField(expression.Body);
        }

        public static FieldInfo GetField<TClass>(Expression<Func<TClass, object>> expression)
        {
            return GetField(expression.Body);
        }

        public static FieldInfo GetField<TClass, TValue>(Expression<Func<TClass, TValue>> expression)
        {
            return GetField(expression.Body);
        }

        private static FieldInfo GetField(Expression expression)
        {
            // The object-returning overloads box value-type members, so x => x.count with an int
            // count arrives as Convert(x.count); one level is stripped to reach the member.
            UnaryExpression unary = expression as UnaryExpression;
            if (unary != null)
            {
                expression = unary.Operand;
            }

            MemberExpression member = expression as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression have to access field!", "expression");
            }

            // A property access also produces a MemberExpression, so this second check separates
            // fields from properties.
            FieldInfo info = member.Member as FieldInfo;
            if (info == null)
            {
                throw new ArgumentException("The expression have to access field!", "expression");
            }

            return info;
        }

        public static PropertyInfo GetProperty<TValue>(Expression<Func<TValue>> expression)
        {
            return GetProperty(expression.Body);
        }

        public static PropertyInfo GetProperty<TClass>(Expression<Func<TClass, object>> expression)
        {
            return GetProperty(expression.Body);
        }

        public static PropertyInfo GetProperty<TClass, TValue>(Expression<Func<TClass, TValue>> expression)
        {
            return GetProperty(expression.Body);
        }

        private static PropertyInfo GetProperty(Expression expression)
        {
            UnaryExpression unary = expression as UnaryExpression;
            if (unary != null)
            {
                expression = unary.Operand;
            }

            MemberExpression member = expression as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression have to access property!", "expression");
            }

            PropertyInfo info = member.Member as PropertyInfo;
            if (info == null)
            {
                throw new ArgumentException("The expression have to access property!", "expression");
            }

            return info;
        }

        public static MethodInfo GetMethod(Expression<Action> expression)
        {
            return GetMethod(expression.Body);
        }

        public static MethodInfo GetMethod<TReturn>(Expression<Func<TReturn>> expression)
        {
            return GetMethod(expression.Body);
        }

        /// <summary>
        /// Expects the body to be a unary node wrapped around a method call whose third argument is
        /// a constant holding the MethodInfo, as for a method group such as x =&gt; x.DoWork
        /// returned as TDelegate. The casts are explicit, so any other shape throws
        /// InvalidCastException or an index error rather than the ArgumentException below.
        /// </summary>
        public static MethodInfo GetMethod<TClass, TDelegate>(Expression<Func<TClass, TDelegate>> expression)
        {
            UnaryExpression unary = (UnaryExpression)expression.Body;
            MethodCallExpression method = (MethodCallExpression)unary.Operand;
            ConstantExpression value = (ConstantExpression)method.Arguments[2];

            MethodInfo info = value.Value as MethodInfo;
            if (info == null)
            {
                throw new ArgumentException("The expression have to call method!", "expression");
            }

            return info;
        }

        private static MethodInfo GetMethod(Expression expression)
        {
            UnaryExpression unary = expression as UnaryExpression;
            if (unary != null)
            {
                expression = unary.Operand;
            }

            // Only a call that forms the body is accepted. For a chain such as () => a.B().C(),
            // the outermost call C is returned.
            MethodCallExpression member = expression as MethodCallExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression have to call method!", "expression");
            }

            return member.Method;
        }

        public static T CreateDelegate<T>(MethodInfo method, object target = null)
        {
            // T is not constrained to Delegate, so the result is cast through object. A null
            // target binds a static method.
            return (T)(object)Delegate.CreateDelegate(typeof(T), target, method);
        }

        public static T CreateDelegate<T>(Type target, string method, bool ignoreCase = false, bool throwOnBindFailure = true)
        {
            // With throwOnBindFailure false, a failed bind gives null, which the cast passes
            // through as a null T.
            return (T)(object)Delegate.CreateDelegate(typeof(T), target, method, ignoreCase, throwOnBindFailure);
        }

        /// <summary>
        /// Example: for string.Substring(int, int) and T = Func&lt;string, int, int, string&gt;,
        /// the compiled lambda is (x, startIndex, length) =&gt; x.Substring(startIndex, length).
        /// T's parameters must match the declaring type followed by the method's parameter types,
        /// or Expression.Lambda throws.
        /// </summary>
        public static void CreateExtension<T>(MethodInfo info, out T action)
        {
            ParameterExpression self = Expression.Parameter(info.DeclaringType, "x");

            ParameterInfo[] infoParams = info.GetParameters();
            Expression[] parameters = new Expression[infoParams.Length];

            for (int i = 0; i < infoParams.Length; i++)
            {
                ParameterInfo parameterInfo = infoParams[i];
                // Each method parameter becomes a lambda parameter of the same type and name, used
                // both as a call argument and in the final parameter list.
                parameters[i] = Expression.Parameter(parameterInfo.ParameterType, parameterInfo.Name);
            }

            MethodCallExpression body = Expression.Call(self, info, parameters);

            ParameterExpression[] final = new ParameterExpression[infoParams.Length + 1];
            final[0] = self;
            for (int i = 0; i < parameters.Length; i++)
            {
                // The cast succeeds for every entry because each one was created by
                // Expression.Parameter above.
                final[i + 1] = parameters[i] as ParameterExpression;
            }

            action = Expression.Lambda<T>(body, final).Compile();
        }
    }

    public static class Reflect<TClass>
    {
        /// <summary>
        /// Lets callers write Reflect&lt;Foo&gt;.GetMethod&lt;Action&gt;(x =&gt; x.Run) and give
        /// only the delegate type; the body must have the shape Reflect.GetMethod expects.
        /// </summary>
        public static MethodInfo GetMethod<TDelegate>(Expression<Func<TClass, TDelegate>> expression)
        {
            return Reflect.GetMethod(expression);
        }
    }
}
