/*
 * Abstract base that lets untyped IXmlConverter calls reach typed ReadXml and WriteXml overloads
 * for T. The object overloads check that the value is a T, cast it, and dispatch to the abstract
 * typed methods, which subclasses implement. A read with a null value starts from CreateObject.
 */
using System;
using System.Xml;

namespace BRARIMEX.Serialization
{
	public abstract class XmlConverter<T> : IConverter, IXmlConverter, IXmlConverter<T>
	{
		#region Constants
		private static readonly bool isValueType = typeof(T).IsValueType;
		#endregion

		#region IConverter
		public bool CanConvert( Type objectType )
		{
			// Accepts T itself or any base class or interface of T, for example object; a type
			// derived from T is rejected.
			return objectType.IsAssignableFrom( typeof( T ) );
		}

		public abstract bool CanRead { get; }

		public abstract bool CanWrite { get; }

		public void WriteXml( XmlWriter writer, object value, IXmlSerialzier serialzier )
		{
			if( value == null ) throw new ArgumentNullException( "value" );
			if( ! ( value is T ) ) throw new ArgumentException( "value must be of " + typeof( T ) + " type!" );
			WriteXml( writer, (T)value, serialzier );
		}
		#endregion

		#region IXmlConverter
		public object ReadXml( XmlReader reader, Type objectType, object value, IXmlSerialzier serialzier )
		{
			if( objectType == null ) throw new ArgumentNullException( "objectType" );
			// With no existing value, reading starts from CreateObject, which gives default(T) for
			// a value type.
			if( value == null ) return ReadXml( reader, CreateObject(), serialzier );
			if( ! ( value is T ) ) throw new ArgumentException( "value must be of " + typeof( T ) + " type!" );
			return ReadXml( reader, (T)value, serialzier );
		}
		#endregion

		#region IXmlConverter<T>
		public abstract void WriteXml( XmlWriter writer, T value, IXmlSerialzier serialzier );

		public abstract T ReadXml( XmlReader reader, T value, IXmlSerialzier serialzier );
		#endregion

		#region Protected methods
		protected virtual T CreateObject()
		{
			/*
			 * If object is a value type, just return default since we can't
			 * instanciate it.
			 */
			if( isValueType ) return default( T );
			else
			{
				/*
				 * Otherwise create an instance using the factory.
				 */
				return (T)Factory.Create( typeof(T) );
			}
		}
		#endregion
	}
}
