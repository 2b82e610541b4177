/*
 * Gets the member name from a lambda such as () => item.Title or x => x.Title, which gives
 * "Title". The body must be the member access itself. A body wrapped in a conversion, such as an
 * int member returned through object, is not unwrapped and throws ArgumentException.
 */
using System;
using System.Linq.Expressions;

namespace BRARIMEX.Reflection
{
    public static class ExpressionExtensions
    {
        public static string GetName<T>(this Expression<Func<T>> expression)
        {
            MemberExpression body = expression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("The expression have to access member!", "expression");
            }

            return body.Member.Name;
        }

        public static string GetName<TClass, T>(this Expression<Func<TClass, T>> expression)
        {
            MemberExpression body = expression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("The expression have to access member!", "expression");
            }

            return body.Member.Name;
        }
    }
}
