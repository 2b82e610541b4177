using Brineria.Game;

namespace Brineria
{
	/// <summary>
	/// Names for GameEntity.type codes. Misc, Sideboard, Track, Trigger, Balance and Unit have no
	/// registered type, so they get codes of their own that no entity carries.
	/// </summary>
	public static class GameEntityType
	{
		public const int Undefined = GameEntity.UNDEFINED;
		public const int None = GameEntity.UNDEFINED;

		public const int Construction = GameEntity.CONSTRUCTION;
		public const int Building = GameEntity.CONSTRUCTION;
		public const int BUILDING = GameEntity.CONSTRUCTION;

		public const int Creature = GameEntity.CREATURE;

		public const int Job = GameEntity.JOB;
		public const int JOB = GameEntity.JOB;

		public const int Item = GameEntity.ITEM;
		public const int Items = GameEntity.ITEM;
		public const int ARTIFACT = GameEntity.ITEM;
		public const int Equipment = GameEntity.ITEM;

		public const int Player = GameEntity.PLAYER;
		public const int Character = GameEntity.PLAYER;

		public const int Decoration = GameEntity.DECOR;

		public const int DISCOUNT = GameEntity.DISCOUNT;

		public const int Generic = GameEntity.GENERIC;
		public const int Currency = GameEntity.GENERIC;
		public const int Resource = GameEntity.GENERIC;

		public const int Misc = 17;
		public const int Sideboard = 18;
		public const int Track = 19;
		public const int Trigger = 20;
		public const int Balance = 21;
		public const int Unit = 22;
	}
}
