/*
 * Flags for read and write access; ReadWrite sets both bits, giving the value 3.
 */
using System;

namespace BRARIMEX
{
	[Flags]
	public enum DataAccess
	{
		None = 0,
		Read = 1,
		Write = 2,
		ReadWrite = Read | Write
	}
}
