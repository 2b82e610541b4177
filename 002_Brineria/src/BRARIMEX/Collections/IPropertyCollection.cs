/*
 * Objects whose properties are read and written as untyped values by string name.
 */
namespace BRARIMEX.Collections
{
	public interface IPropertyCollection
	{
		object this[string name] { get; set; }
	}
}
