/*
 * Adds the stored Exception as Error to the HasValue flag from INullable.
 */
using System;

namespace BRARIMEX
{
	public interface IResult : INullable
	{
		Exception Error { get; }
	}
}
