/*
 * Describes a tool of some ToolType tied to an item, with an optional allow-list that limits which
 * game entities it accepts, and converts to a GameEntity by its ID.
 */
namespace Brineria.Game
{
    using System;
    using System.Collections.Generic;


    using global::Newtonsoft.Json;

    using global::BRARIMEX;

    using global::BRARIMEX.Extensions;

    public class ToolEntity : IHaveEntityStatus
    {
        public int ID;

        public ToolType type;

        public GameEntity item;

        public List<GameEntity> allowedItems;

        public EntityStatus EntityStatus { get; set; }

        public bool IsDefault
        {
            get
            {
                // A null or empty allow-list makes the tool the default one, which accepts
                // everything.
                return this.allowedItems.IsNullOrEmpty();
            }
        }

        public bool Allow(GameEntity value)
        {
            if (this.IsDefault)
            {
                return true;
            }

            for (int i = 0; i < this.allowedItems.Count; i++)
            {
                // Matching uses Equals on each entry in turn.
                if (this.allowedItems[i].Equals(value))
                {
                    return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            return string.Format("ToolEntity for {0} {1}", this.type, this.item);
        }

        public static implicit operator GameEntity(ToolEntity entity)
        {
            // A null tool converts to GameEntity.Tool(0).
            return GameEntity.Tool(entity != null ? entity.ID : 0);
        }
    }
}
