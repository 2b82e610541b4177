/*
 * Table row for a generic entity keyed by its fixed ID, with a name and an icon; it converts to a
 * generic GameEntity carrying that ID, or 0 for null.
 */
using Brineria.Data;
using Brineria.ResourceSystem;

namespace Brineria.Game
{
	public class GenericEntity : ITableEntity<int>, IHaveID, IHaveIcon, IHaveName
	{
		public readonly int entityID;
		public string name;
		public AssetUri iconPath;

		public GenericEntity(int entityID)
		{
			this.entityID = entityID;
		}

		public int PrimaryKey { get { return entityID; } }

		public int ID { get { return entityID; } }

		public string Name { get { return name; } }
		
		public AssetUri GetIconPath()
		{
			return iconPath;
		}
		
		public static implicit operator GameEntity(GenericEntity entity) { return GameEntity.Generic(entity != null ? entity.ID : 0); }
	}
}
