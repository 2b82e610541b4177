/*
 * Declares XmlSerialzier, an IXmlSerialzier implementation with only an empty constructor.
 */
namespace BRARIMEX.Serialization {
	public class XmlSerialzier : IXmlSerialzier
	{
		public XmlSerialzier()
		{
		}
	}
}
