/*
 * Parses a construction unit's name into a prefix, a building module type and an index. The name
 * is split on a separator, and the pieces are read as prefix, type word and index. The type word
 * is then mapped to a BuildingModuleType, with the construction type deciding how some words map.
 */
using System.Collections.Generic;
using BRARIMEX;
using System;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using StringComparison = System.StringComparison;

namespace Brineria.Game
{
	public struct ConstructionUnitTextInfo
	{
		public TextPiece prefix;
		public BuildingModuleType type;
		public int index;

		public static bool TryParse(TextPiece name, ComplexConstructionType constructionType, out ConstructionUnitTextInfo info)
		{
			info = default;

			if (name.IsEmpty)
			{
				return false;
			}

			List<TextPiece> pieces = ListPool<TextPiece>.Lazy.Get();

			// Split pieces are read by position: 0 is the prefix, 1 the type word and 2 the index.
			name.Split(ResolveSeparator(name.text), pieces);

			TextPiece piece = pieces.GetByIndex(2);
			// An empty or non-numeric index piece gives index 1.
			if (piece.IsEmpty || !int.TryParse(piece.ToString(), out info.index))
			{
				info.index = 1;
			}

			piece = pieces.GetByIndex(1);
			
			info.type = ResolveType(piece, constructionType, info.index);
			
			info.prefix = pieces.GetByIndex(0);

			ListPool<TextPiece>.Lazy.Return(pieces);

			// The prefix and index are filled even when false is returned for an unknown type
			// word.
			return info.type != BuildingModuleType.None;
		}

		/// <summary>
		/// For storey buildings only the first floor is Floor and later floors count as Module, so
		/// floor with index 2 gives Module. Parts buildings map floor and module to Module and
		/// downside to Ground. Any other word or construction type gives None.
		/// </summary>
		public static BuildingModuleType ResolveType(TextPiece type, ComplexConstructionType constructionType, int index)
		{
			if (constructionType == ComplexConstructionType.None)
			{
				return ResolveType(type);
			}

			switch (constructionType)
			{
				case ComplexConstructionType.Storey:
					if (type.Equals("floor", StringComparison.OrdinalIgnoreCase))
					{
						return index <= 1 ? BuildingModuleType.Floor : BuildingModuleType.Module;
					}

					if (type.Equals("module", StringComparison.OrdinalIgnoreCase))
					{
						return BuildingModuleType.Module;
					}

					if (type.Equals("roof", StringComparison.OrdinalIgnoreCase))
					{
						return BuildingModuleType.Roof;
					}

					if (type.Equals("ground", StringComparison.OrdinalIgnoreCase))
					{
						return BuildingModuleType.Ground;
					}

					if (type.Equals("base", StringComparison.OrdinalIgnoreCase))
					{
						return BuildingModuleType.Base;
					}

					if (type.Equals("downside", StringComparison.OrdinalIgnoreCase))
					{
						return BuildingModuleType.Ground;
					}

					break;
				case ComplexConstructionType.Parts:
				case ComplexConstructionType.PartsModuled:
					if (type.Equals("floor", StringComparison.OrdinalIgnoreCase))
					{
						return BuildingModuleType.Module;
					}

					if (type.Equals("module", StringComparison.OrdinalIgnoreCase))
					{
						return BuildingModuleType.Module;
					}

					if (type.Equals("downside", StringComparison.OrdinalIgnoreCase))
					{
						return BuildingModuleType.Ground;
					}

					break;
			}

			return BuildingModuleType.None;
		}
		
		/// <summary>
		/// Used when no construction type is given; all matches ignore case, and downside maps to
		/// Ground just like ground.
		/// </summary>
		public static BuildingModuleType ResolveType(TextPiece type)
		{
			if (type.Equals("floor", StringComparison.OrdinalIgnoreCase))
			{
				return BuildingModuleType.Floor;
			}

			if (type.Equals("roof", StringComparison.OrdinalIgnoreCase))
			{
				return BuildingModuleType.Roof;
			}

			if (type.Equals("ground", StringComparison.OrdinalIgnoreCase))
			{
				return BuildingModuleType.Ground;
			}

			if (type.Equals("base", StringComparison.OrdinalIgnoreCase))
			{
				return BuildingModuleType.Base;
			}

			if (type.Equals("downside", StringComparison.OrdinalIgnoreCase))
			{
				return BuildingModuleType.Ground;
			}

			if (type.Equals("module", StringComparison.OrdinalIgnoreCase))
			{
				return BuildingModuleType.Module;
			}

			return BuildingModuleType.None;
		}
		
		/// <summary>
		/// A dash counts only after the first character, so house-floor-2 splits on dashes while
		/// -floor or house__roof splits on double underscores.
		/// </summary>
		public static string ResolveSeparator(string name)
		{
			return name.IndexOf('-') > 0 ? "-" : "__";
		}

		public override string ToString()
		{
			return "type: " + type + " index: " + index;
		}
	}
}
