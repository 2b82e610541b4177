/*
 * Reports whether it can read and write, and tests each type with CanConvert.
 */
using System;

namespace BRARIMEX.Serialization
{
	public interface IConverter
	{
		bool CanRead { get; }

		bool CanWrite { get; }

		bool CanConvert(Type objectType);
	}
}
