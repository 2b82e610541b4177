/*
 * Percent-encodes a char buffer in place, growing it with Arrays.Insert while size tracks the used
 * length. HEX maps a nibble to an uppercase hex digit, and friendly leaves every ASCII character
 * except space unescaped.
 */
using UnityEngine;
using BRARIMEX.Collections;

namespace BRARIMEX
{
	public static class WebUtility
	{
		static WebUtility()
		{
			HEX = new char[16];
			byte i = 0;

			for (byte j = 48; i < 10; ++i, ++j)
			{
				HEX[i] = (char)j;
			}

			i = 10;

			for (byte j = 65; i < 16; ++i, ++j)
			{
				HEX[i] = (char)j;
			}

			for (var k = 0; k < 128; ++k)
			{
				friendly[k] = true;
			}
			friendly[' '] = false;
		}

		public static WWW CreateWWW(string url)
		{
			return new WWW(url);
		}

		public static readonly char[] HEX;
		private static readonly bool[] friendly = new bool[128];

		public static void Escape(ref char[] array, ref int size)
		{
			for (var i = 0; i < size; ++i)
			{
				char c = array[i];

				if (c < '\u0080' && friendly[c])
				{
					continue;
				}

				// Codes below 0x100 use the single %XX form below. Higher codes go through UTF-8,
				// with a surrogate pair encoded together, so a four-byte pair becomes 12
				// characters after 10 slots are inserted.
				if (c >= '\u0100')
				{
					// Characters above the one-byte range are escaped as their UTF-8 bytes.
					int n = (char.IsHighSurrogate(c) && i + 1 < size && char.IsLowSurrogate(array[i + 1])) ? 2 : 1;
					byte[] bytes = System.Text.Encoding.UTF8.GetBytes(array, i, n);
					Arrays.Insert(ref array, ref size, i + n, '\0', bytes.Length * 3 - n);

					foreach (var b in bytes)
					{
						array[i] = '%';
						array[++i] = HEX[b >> 4];
						array[++i] = HEX[b & 0x0f];
						++i;
					}

					// Steps back one so the loop increment does not skip the character after the
					// escape.
					--i;
					continue;
				}

				// Example: a space becomes %20 by opening two slots after it and overwriting all
				// three.
				Arrays.Insert(ref array, ref size, i + 1, '\0', 2);
				array[i] = '%';
				array[++i] = HEX[c >> 4];
				array[++i] = HEX[c & '\u000f'];
			}
		}
	}
}
