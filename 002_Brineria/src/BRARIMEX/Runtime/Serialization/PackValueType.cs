/*
 * Byte tag naming the kind of a packed value; zero is Empty, so a default tag reads as empty.
 */
namespace BRARIMEX.Runtime.Serialization
{
	public enum PackValueType : byte
	{
		Empty = 0,
		Bool = 1,
		UInt8 = 2,
		Char = 3,
		Int32 = 4,
		UInt32 = 5,
		Int64 = 6,
		UInt64 = 7,
		Single = 8,
		Double = 9,
		DateTime = 10,
		Object = 11
	}
}
