using System;
using System.Collections.Generic;
using System.Xml;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game.Xml {

	/// <summary>
	/// Writes primitive, string and enum values as attributes, nested packs as child elements, and
	/// lists as elements marked type="array".
	/// </summary>
	public class PackXmlConverter : XmlConverter<IPackObject> {

		#region Private Data
		private static readonly string EMPTY_PREFIX = string.Empty;
		private static readonly string EMPTY_NAMESPACE = string.Empty;
		#endregion

		#region public static
		public static readonly PackXmlConverter Default = new PackXmlConverter();
		#endregion

		#region public overrides
		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		/// <summary>
		/// The caller must already have opened the enclosing element, because the first properties
		/// written are attributes of it.
		/// </summary>
		public override void WriteXml( XmlWriter writer, IPackObject value, IXmlSerialzier serialzier )
		{
			// Write properties of the PackObject... attributes must precede child elements, so they
			// are written in a first pass.
			foreach( PackKey key in value.Keys )
				if( !IsElementValue( value[key] ) )
					WriteProperty( writer, key.name, value[key] );
			foreach( PackKey key in value.Keys )
				if( IsElementValue( value[key] ) )
					WriteProperty( writer, key.name, value[key] );
		}

		/// <summary>
		/// Create a new PackObject using the given values from the xml <see cref="reader"/>.
		/// 
		/// The child nodes are used as the properites of the object. 
		/// 
		/// When finsihed reading, this method leave the <see cref="reader"/> position at the closing tag of current node.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public override IPackObject ReadXml( XmlReader reader, IPackObject value, IXmlSerialzier serialzier )
		{
			// object type...
			if( reader.NodeType != XmlNodeType.Element )
			{
				throw new InvalidOperationException( "Invalid node type while trying to read element contents: " + reader.NodeType );
			}

			if( value == null ) value = CreateObject();
			// Attributes must be read before the child elements, since ParseElements moves the
			// reader past the attribute list.
			ParseAttributes( reader, value, serialzier, firstMoveNext: true );
			ParseElements( reader, value, serialzier );
			return value;
		}
		#endregion

		#region Private methods

		private void WriteObject( XmlWriter writer, string name, IPackObject value )
		{
			writer.WriteStartElement( EMPTY_PREFIX, name, EMPTY_NAMESPACE );
			WriteXml( writer, value, null );
			writer.WriteEndElement();
		}

		private static bool IsElementValue( PackValue value )
		{
			object v = value.reference;
			if( v is Box ) v = ( v as Box ).GetValue();
			return v is IList<PackValue> || v is IPackObject;
		}

		private void WriteProperty( XmlWriter writer, string name, PackValue value )
		{
			switch( value.GetPrimitiveType() )
			{
				// Empty values write nothing, so they are absent after a round trip rather than
				// stored as empty.
				case PackValueType.Empty: break;
				case PackValueType.Bool:
				case PackValueType.UInt8:
				case PackValueType.Int32:
				case PackValueType.UInt32:
				case PackValueType.Int64:
				case PackValueType.UInt64:
				case PackValueType.Single:
				case PackValueType.Double:
				// The attribute text is written by WriteValue, so every type listed here must also
				// be handled there.
				case PackValueType.DateTime:
					// Primitive value... write as attribute
					writer.WriteStartAttribute( EMPTY_PREFIX, name, EMPTY_NAMESPACE );
					WriteValue( writer, value );
					writer.WriteEndAttribute();
					break;

				default:
					object v = value.reference;
					
					// Unbox field...
					if( v is Box ) v = ( v as Box ).GetValue();

					// Enums are written by name here but as integers by WriteValue; both are read
					// back through PackValue.Parse.
					if( v is string || v is Enum )
					{
						writer.WriteStartAttribute( EMPTY_PREFIX, name, EMPTY_NAMESPACE );
						writer.WriteValue( v.ToString() );
						writer.WriteEndAttribute();
					}
					else if( v is IList<PackValue> )
					{
						WriteArray( writer, name, ( v as IList<PackValue> ) );
					}
					else if( v is IPackObject )
					{
						WriteObject( writer, name, ( v as IPackObject ) );
					}
					else System.Console.Error.WriteLine( "Unknown type of value: " + value );
					break;
			}
		}

		private void WriteArray( XmlWriter writer, string name, IList<PackValue> items )
		{
			if( items == null ) return;
			int count = items.Count;
			// A null or empty list writes no element at all, so after a round trip the key is
			// missing rather than holding an empty array.
			if( count < 1 ) return;

			// Write node...
			writer.WriteStartElement( EMPTY_PREFIX, name, EMPTY_NAMESPACE );
			writer.WriteStartAttribute( EMPTY_PREFIX, "type", EMPTY_NAMESPACE );
			writer.WriteValue( "array" );
			writer.WriteEndAttribute();

			for( int i = 0; i < count; i++ )
			{
				PackValue item = items[i];
				
				if( item.reference is IPackObject )
					WriteObject( writer, "object", ( item.reference as IPackObject ) );
				
				else if( item.IsCollection )
					WriteArray( writer, "array", ( item.reference as IList<PackValue> ) );

				else
				{
					writer.WriteStartElement( EMPTY_PREFIX, "item", EMPTY_NAMESPACE );
					// The item's value becomes a "value" attribute, for example <item value="5"/>,
					// which ReadArray takes from the first attribute.
					WriteProperty( writer, "value", item );
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}

		private void WriteValue( XmlWriter writer, PackValue value )
		{
			switch( value.GetPrimitiveType() )
			{
				case PackValueType.Empty: break;
				case PackValueType.Bool:
					writer.WriteValue( value.AsBool() );
					break;
				case PackValueType.UInt8:
				case PackValueType.Int32:
				case PackValueType.UInt32:
				case PackValueType.Int64:
				case PackValueType.UInt64:
					// All integer kinds are widened to Int64, so the width of the original type is
					// not kept in the XML.
					writer.WriteValue( value.AsInt64() );
					break;
				case PackValueType.Single:
					writer.WriteValue( value.AsFloat() );
					break;
				case PackValueType.Double:
					writer.WriteValue( value.AsDouble() );
					break;
				case PackValueType.DateTime:
					writer.WriteValue( value.AsDateTime() );
					break;

				default:

					object v = value.reference;
					
					// Unbox field...
					if( v is Box ) v = ( v as Box ).GetValue();

					if( v is string ) writer.WriteValue( v as string );
					
					else if( v is Enum ) writer.WriteValue( ( v as IConvertible ).ToInt64( null ) );
					
					else if( v is IPackObject )
					{
						IPackObject pack = ( v as IPackObject );
						foreach( PackKey key in pack.Keys )
							WriteProperty( writer, key.name, pack[key] );
					}
					else throw new ArgumentException( "Unknown value type: " + value, "value" );
					break;
			}
		}

		private void ParseAttributes( XmlReader reader, IPackWriteOnly info, IXmlSerialzier serialzier, bool firstMoveNext )
		{
			// With firstMoveNext the reader starts on the element itself; if it has no attributes,
			// nothing is read and the position stays on the element.
			if( firstMoveNext && !reader.MoveToNextAttribute() ) return;

			do
			{
				string name = reader.Name;
				switch( name )
				{
					// Namespace declarations are skipped so they do not turn into pack keys.
					case "xmlns": break;

					default:
					{
						// Check if we get to the attribute value node ...
						if( reader.ReadAttributeValue() )
							info[ (PackKey)name ]= PackValue.Parse( reader.Value );
						break;
					}
				}
			}
			while( reader.MoveToNextAttribute() );
		}

		private void ParseElements( XmlReader reader, IPackWriteOnly info, IXmlSerialzier serialzier )
		{
			while( reader.Read() )
			{
				// Get node type...
				switch( reader.NodeType )
				{
					case XmlNodeType.Element:
					{
						// Get node name...
						string name = reader.Name;

						// Read element value...
						PackValue value = ReadElement( reader, serialzier );
						// Child elements that read as empty are dropped, so an element without
						// attributes or children produces no key.
						if( !value.IsEmpty )
							info[ (PackKey)name ] = value;

						break;
					}

					// Stops at the first end tag at this level, leaving the reader on the closing
					// tag of the object.
					case XmlNodeType.EndElement: return;

					case XmlNodeType.Whitespace:
					case XmlNodeType.Comment:
						
						// Ignore whitespace...

						break;
				}
			}
		}

		private bool ReadSpecialType( XmlReader reader, IXmlSerialzier serialzier, out PackValue value )
		{
			// object type...
			if( reader.NodeType != XmlNodeType.Element )
				throw new InvalidOperationException( "Invalid node type while trying to read element contents: " + reader.NodeType );

			// Only the first attribute is checked, so type="array" must come first on the element;
			// WriteArray always writes it first.
			if( reader.MoveToNextAttribute() )
			{
				string name = reader.Name;
				switch( name )
				{
					case "type":
					{
						reader.ReadAttributeValue();
						switch( reader.Value )
						{
							case "array":
								value = ReadArray( reader, serialzier );
								return true;
						}
					}
					break;
				}
			}

			value = default( PackValue );
			return false;
		}

		/// <summary>
		/// Read a child node from Xml reading, the <see cref="reader"/> must points to the child node. 
		/// 
		/// Return a new value that parsed from the node. If an object create is required, this method will invoke the
		/// <seealso cref="CreateObject"/> method to create new one.
		/// 
		/// When finsihed reading, this method leave the <see cref="reader"/> position at the current node.
		/// 
		/// The ending tag can be the node's or the parent's. You should use <see cref="XmlReader.Depth"/> to check it manually.
		/// </summary>
		private PackValue ReadElement( XmlReader reader, IXmlSerialzier serialzier )
		{
			// object type...
			if( reader.NodeType != XmlNodeType.Element )
				throw new InvalidOperationException( "Invalid node type while trying to read element contents: " + reader.NodeType );

			{
				PackValue value;
				if( ReadSpecialType( reader, serialzier, out value ) ) return value;
			}

			// Ready to read attributes...
			IPackObject info = CreateObject();
			if( reader.MoveToFirstAttribute() )
				ParseAttributes( reader, info, serialzier, firstMoveNext: false );
			reader.MoveToElement();
			if( !reader.IsEmptyElement )
				ParseElements( reader, info, serialzier );

			// A nested object with no content reads back as Empty, and ParseElements then discards
			// it.
			return info.Count > 0 ? new PackValue( info ): PackValue.Empty;
		}

		/// <summary>
		/// Bind an array of generic type from Xml node.
		/// </summary>
		/// <remarks>
		/// Array sample:
		///   <array type="array">
		///     <item>value</item>
		///     <object val="value">subobject</object>
		///     <array type="array">subarray</array>
		///   </array>
		/// </remarks>
		private PackValue[] ReadArray( XmlReader reader, IXmlSerialzier serialzier )
		{
			using( var results = DynamicArray<PackValue>.Get() )
			{
				bool isNextArrayElement = false;
				XmlNodeType type;
				PackValue item;

				// When ReadArrayElement has already moved the reader onto the next sibling, that
				// node is handled without another Read so it is not skipped.
				while( isNextArrayElement || reader.Read() )
				{
					isNextArrayElement = false;
					
					// Get node type...
					type = reader.NodeType;
					switch( type )
					{
						case XmlNodeType.Element:
						{
							// Get node name...
							string name = reader.Name;
							switch( name )
							{
								case "item":
									// Takes the value from the item's first attribute; an item
									// with no attribute or no value becomes Empty but still keeps
									// its place in the array.
									if( reader.MoveToNextAttribute() && reader.ReadAttributeValue() && reader.HasValue )
										item = PackValue.Parse( reader.Value );
									else
										item = PackValue.Empty;
									results.Add( item );
									break;

								case "object":
								case "array":
									// Parse the array element only...
									item = ReadArrayElement( reader, serialzier, out isNextArrayElement );
									results.Add( item );
									break;

								default:
									// Checking for other types...
									throw new InvalidOperationException( "Invalid name of array element: " + name );
							}
						}
						break;

						case XmlNodeType.EndElement:
							// The array's own end tag finishes it; the reader stays on that tag
							// for the caller.
							return results.ToArray();

						case XmlNodeType.Whitespace:
							// Ignore whitespace...
							break;

						default:
							throw new InvalidOperationException( "Invalid node type of array element: " + type );
					}
				}

				switch( reader.ReadState )
				{
					case System.Xml.ReadState.EndOfFile:
						// Reaching the end of the input without a closing tag still returns the
						// items gathered so far.
						return results.ToArray();
				}
				throw new InvalidOperationException( "Unknown error while reading array!" );
			}
		}

		/// <summary>
		/// Reads one array object. After its attributes, if the element is self-closing, one Read
		/// moves to the node after it, and the caller is told so that it does not read again.
		/// </summary>
		private PackValue ReadArrayElement( XmlReader reader, IXmlSerialzier serialzier, out bool isNextArrayElement )
		{
			// Get current depth for array check...
			int arrayDepth = reader.Depth;

			isNextArrayElement = false;
			{
				PackValue value;
				if( ReadSpecialType( reader, serialzier, out value ) ) return value;
			}

			// Ready to read attributes...
			IPackObject info = CreateObject();
			if( reader.MoveToFirstAttribute() )
				ParseAttributes( reader, info, serialzier, firstMoveNext: false );

			reader.MoveToElement();
			if( reader.IsEmptyElement )
			{
				reader.Read();
				isNextArrayElement = true;
			}
			else
				ParseElements( reader, info, serialzier );

			return info.Count > 0 ? new PackValue( info ) : PackValue.Empty;
		}
		#endregion

		#region Protected methods
		protected override IPackObject CreateObject()
		{
			return PackFactory.Create();
		}
		#endregion
	}
}
