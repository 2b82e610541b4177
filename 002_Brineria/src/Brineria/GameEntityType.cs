using Brineria.Game;

namespace Brineria
{
	/// <summary>
	/// Names of the GameEntity type codes (GameEntity.type), under the several names the code uses
	/// for them.
	/// </summary>
	public static class GameEntityType
	{
		public const int Undefined = GameEntity.UNDEFINED;
		public const int None = GameEntity.UNDEFINED;
		public const int Construction = GameEntity.CONSTRUCTION;
		public const int Building = GameEntity.CONSTRUCTION;
		public const int BUILDING = GameEntity.CONSTRUCTION;
		public const int Creature = GameEntity.CREATURE;
		public const int Character = GameEntity.CREATURE;
		public const int Job = GameEntity.JOB;
		public const int JOB = GameEntity.JOB;
		public const int Item = GameEntity.ITEM;
		public const int Items = GameEntity.ITEM;
		public const int ARTIFACT = GameEntity.ITEM;
		public const int Player = GameEntity.PLAYER;
		public const int Decoration = GameEntity.DECOR;
		public const int Equipment = GameEntity.TOOL;
		public const int DISCOUNT = GameEntity.DISCOUNT;
		public const int Generic = GameEntity.GENERIC;
		public const int Currency = GameEntity.GENERIC;
		public const int Resource = GameEntity.GENERIC;

		// Kinds that have no entities of their own in this game.
		public const int Misc = -2;
		public const int Sideboard = -3;
		public const int Track = -4;
		public const int Trigger = -5;
		public const int Balance = -6;
		public const int Unit = -7;
	}
}
