/*
 * Parses a decor point name into a pack name and an index, splitting it the same way as
 * construction unit names.
 */
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using StringComparison = System.StringComparison;

namespace Brineria.Game
{
	public struct DecorPointTextInfo
	{
		public TextPiece pack;
		public int index;
		public TextPiece indexRaw;

		public static bool TryParse(TextPiece name, out DecorPointTextInfo info)
		{
			info = default;

			if (name.IsEmpty)
			{
				return false;
			}

			List<TextPiece> pieces = ListPool<TextPiece>.Lazy.Get();
			name.Split(ResolveSeparator(name.text), pieces);
			
			// The first piece must be act or decor, in any case, for the parse to succeed; pack
			// and index are set either way.
			PointType type = ResolveType(pieces.GetByIndex(0));
			info.pack = pieces.GetByIndex(1);

			info.indexRaw = pieces.GetByIndex(2);
			if (!info.indexRaw.IsEmpty)
			{
				// A non-numeric index piece leaves index at 0, while indexRaw keeps the raw text.
				int.TryParse(info.indexRaw.AsText(), out info.index);
			}
			
			ListPool<TextPiece>.Lazy.Return(pieces);

			return type != PointType.Unknown;
		}

		private static PointType ResolveType(TextPiece type)
		{
			if (type.Equals("act", StringComparison.OrdinalIgnoreCase))
			{
				return PointType.Decor;
			}

			if (type.Equals("decor", StringComparison.OrdinalIgnoreCase))
			{
				return PointType.Decor;
			}
			
			return PointType.Unknown;
		}

		public static string ResolveSeparator(string name)
		{
			return name.IndexOf('-') > 0 ? "-" : "__";
		}

		private enum PointType
		{
			Unknown = 0,
			Decor = 1,
			Pet = 2
		}
	}
}
