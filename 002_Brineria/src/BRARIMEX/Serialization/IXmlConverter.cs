using System;
using System.Xml;

namespace BRARIMEX.Serialization {

	/// <summary>
	/// Represents a converter that traverses the nested data structures and serializers or deserializes the values.
	/// </summary>
	public interface IXmlConverter : IConverter
	{
		object ReadXml( XmlReader reader, Type objectType, object value, IXmlSerialzier serialzier );

		void WriteXml( XmlWriter writer, object value, IXmlSerialzier serialzier );
	}

	/// <summary>
	/// Represents a converter for a specified instance type.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public interface IXmlConverter<T> : IConverter
	{
		T ReadXml( XmlReader reader, T value, IXmlSerialzier serialzier );

		void WriteXml( XmlWriter writer, T value, IXmlSerialzier serialzier );
	}
}
