/*
 * Entity reference bound to any index: it stores a key and resolves it through index.Find on every
 * read of Entity, so it reflects later changes to the index. It carries no policy; the getter
 * returns null and setting one only logs a warning.
 */
using Common.Logging;

namespace Brineria.Data
{
    public class IndexEntityRef<TEntity, TKey> : EntityRef<TEntity, TKey>
    {
        protected TKey key;

        protected readonly IIndex<TEntity, TKey> index;

        public IndexEntityRef(IIndex<TEntity, TKey> index, TKey key)
        {
            this.index	= index;
            this.key	= key;
        }

        static readonly ILog log = LogManager.GetLogger(typeof(IndexEntityRef<TEntity, TKey>));

        public override IRefPolicy Policy { get { return null; } set { log.Warn("IndexEntityRef does not support policy!"); } 	}
        
        public override TKey Key { get { return key; } set { key = value; } }

        public override TEntity Entity
        {
            get
            {
                return index.Find(key);
            }
            set
            {
                key = (object)value == null ? default(TKey) : index.GetKey(value);
            }
        }

        public override object Clone()
        {
            return new IndexEntityRef<TEntity, TKey>(index, key);
        }

        protected override bool AreEqualKeys(TKey x, TKey y)
        {
            // Keys compare with the index's own comparer.
            return index.KeyComparer.Equals(x, y);
        }
    }
}
