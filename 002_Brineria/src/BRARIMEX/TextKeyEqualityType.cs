/*
 * Text key comparison modes; CaseInsensitive and Latin are aliases of values 2 and 3.
 */
namespace BRARIMEX
{
	public enum TextKeyEqualityType
	{
		Default = 0,
		CaseSensitive = 1,
		NonCaseSensitive = 2,
		NonCaseSensitiveAscii = 3,
		CaseInsensitive = NonCaseSensitive,
		Latin = NonCaseSensitiveAscii
	}
}
