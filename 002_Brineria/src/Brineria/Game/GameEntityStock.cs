namespace Brineria.Game
{
    /// <summary>
    /// Set of unique game entities.
    /// </summary>
    /// 
    public class GameEntityStock : BasicStock<GameEntity>
    {
        // constructors:

        /// <summary>
        /// Creates empty stock instance.
        /// </summary>
        /// 
        public GameEntityStock() : base(new GameEntityDictionary<int>())
        {
        }

        /// <summary>
        /// Gives BasicStock.Transfer a buffer for summed deltas per entity. Transfer hands it back
        /// to Disposer only after a successful commit.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<GameEntity, int> GetQueueBuffer()
        {
            return GameEntityDictionary<int>.Get();
        }

        /// <summary>
        /// Creates replica of given items dictionary.
        /// </summary>
        /// <param name="items">The source dictionary of items.</param>
        /// 
        public GameEntityStock(System.Collections.Generic.Dictionary<GameEntity, int> items) : base(items)
        {
        }
    }
}
