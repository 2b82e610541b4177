/*
 * Describes a property by its selector expression, a name read from that expression, and its value
 * type, which PropertyMeta<T> reports as typeof(T). TClass only types the lambda's parameter.
 */
using System;
using System.Linq.Expressions;
using BRARIMEX.Reflection;

namespace BRARIMEX
{
	public abstract class PropertyMeta
	{
		protected PropertyMeta() {}


		/// <summary>
		/// Create is the only place shown that fills PropertySelector, whose setter is private to
		/// the base class.
		/// </summary>
		public static PropertyMeta<TProperty> Create<TClass, TProperty>( Expression<Func<TClass, TProperty>> expression )
		{
			var property = new PropertyMeta<TProperty>();

			property.PropertySelector = expression;

			property.Name = ExpressionExtensions.GetName( expression );

			return property;
		}


		protected Expression PropertySelector { get; private set; }


		public string Name { get; protected set; }


		public virtual Type PropertyType { get; protected set; }
	}


	public class PropertyMeta<T> : PropertyMeta
	{
		public PropertyMeta() {}


		private static readonly Type PropertyValueType = typeof( T );


		public override Type PropertyType
		{
			get { return PropertyValueType; }
		}
	}
}
