// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		uint m_u32_0;
		uint m_u32_1;
		uint m_u32_2;
		uint m_u32_3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			m_u32_0 = u32_0;
			m_u32_1 = u32_1;
			m_u32_2 = u32_2;
			m_u32_3 = u32_3;
		}

		public bool isValid { get { return m_u32_0 != 0 || m_u32_1 != 0 || m_u32_2 != 0 || m_u32_3 != 0; } }

		public static Hash128 Parse(string hashString)
		{
			string text = (hashString ?? string.Empty).Trim().PadRight(32, '0');
			var words = new uint[4];
			for (int i = 0; i < 4; i++)
			{
				uint word = 0;
				for (int b = 0; b < 4; b++)
				{
					uint value;
					if (!uint.TryParse(text.Substring(i * 8 + b * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) value = 0;
					word |= value << (b * 8);
				}
				words[i] = word;
			}
			return new Hash128(words[0], words[1], words[2], words[3]);
		}

		public override string ToString()
		{
			var chars = new System.Text.StringBuilder(32);
			foreach (uint word in new[] { m_u32_0, m_u32_1, m_u32_2, m_u32_3 })
			{
				for (int b = 0; b < 4; b++) chars.Append(((word >> (b * 8)) & 0xFF).ToString("x2"));
			}
			return chars.ToString();
		}

		public bool Equals(Hash128 other) { return m_u32_0 == other.m_u32_0 && m_u32_1 == other.m_u32_1 && m_u32_2 == other.m_u32_2 && m_u32_3 == other.m_u32_3; }
		public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
		public override int GetHashCode() { return (int)(m_u32_0 ^ m_u32_1 ^ m_u32_2 ^ m_u32_3); }
	}
}
