using System;

namespace Brineria.Data
{
    /// <summary>
    /// Indirect handle to a repository entity, identified by key and resolved on demand.
    /// </summary>
    public abstract class EntityRef<TEntity, TKey>
        : IKeyRef<TKey>
        , IEntityRef<TEntity>
        , ICloneable
        , IEntityRef
        , IEquatable<EntityRef<TEntity, TKey>>
    {
        /// <summary>
        /// <para>Defines how is that reference actually treated when trying to recover entity.</para>
        /// </summary>
        public abstract IRefPolicy 	Policy	{ get; set; }
        
        /// <summary>
        /// <para>Primary key of entity that this reference is linked to.</para>
        /// </summary>
        public abstract TKey Key 	{ get; set; }

        
        /// <summary>
        /// <para>Retrieves current reference instance or the one that it represents.</para>
        /// </summary>
        public abstract TEntity Entity 	{ get; set; }
        
        
        /// <summary>
        /// <para>Clones this instance and creates new EntityRef instance that has same primary key and policy as parent</para>
        /// </summary>
        public abstract object Clone();
        
        protected abstract bool AreEqualKeys(TKey x, TKey y);
        
        protected EntityRef()
        {
        }

        #region equality
        
        /// <summary>
        /// <para>Compares references by {Key, Entity}.</para>
        /// </summary>
        public virtual bool Equals(EntityRef<TEntity, TKey> other)
        {
            if(ReferenceEquals(null, other))
            	return false;
            
            if(ReferenceEquals(this, other))
            	return true;

            if(!AreEqualKeys(Key, other.Key))
            	return false;
            
            if(!Equals(Entity, other.Entity))
            	return false; // keys are equal but entities are not;
            
            return true;
        }

        /// <summary>
        /// <para>Compares references by {Key, Entity}.</para>
        /// </summary>
        public override bool Equals(object other)
        {
            if(ReferenceEquals(null, other))
            	return false;
            
            if(ReferenceEquals(this, other))
            	return true;

            var keyRef	= other as IKeyRef<TKey>;
			
            if(keyRef == null || !AreEqualKeys(Key, keyRef.Key))
            	return false;
            
            var entityRef = other as IEntityRef<TEntity>;
            
            if(entityRef == null || !Equals(Entity, entityRef.Entity))
            	return false; // entities are not the same
            
            return true;
        }

        /// <summary>
        /// Hashes the resolved entity, so two refs that are Equal hash the same
        /// in hashed collections.
        /// </summary>
        public override int GetHashCode()
		{
			var entity = Entity;
			return ReferenceEquals(entity, null) ? 0 : entity.GetHashCode();
		}
		
		#endregion
        
		#region operators

       	public static bool operator ==(EntityRef<TEntity, TKey> entityRef, TKey key)
        {     
         	if(ReferenceEquals(entityRef, null))
                return false;
            
            return entityRef.AreEqualKeys(entityRef.Key, key);
        }
        
        /// <summary>
        /// A null ref gives false for both == and != against a key.
        /// </summary>
        public static bool operator !=(EntityRef<TEntity, TKey> entityRef, TKey key)
        {
            if(ReferenceEquals(entityRef, null))
            	return false;
            
            return !entityRef.AreEqualKeys(entityRef.Key, key);
        }
        
        /// <summary>
        /// Compares against the resolved entity, so the comparison may perform a lookup or a
        /// recovery.
        /// </summary>
        public static bool operator ==(EntityRef<TEntity, TKey> entityRef, TEntity entity)
        {
            if(ReferenceEquals(entityRef, null))
            	return Equals(null, entity);
            
            return Equals(entityRef.Entity, entity);
        }
        

        public static bool operator !=(EntityRef<TEntity, TKey> entityRef, TEntity entity)
        {
            if(ReferenceEquals(entityRef, null))
            	return !Equals(null, entity);
            
            return !Equals(entityRef.Entity, entity);
        }


        public static bool operator ==(EntityRef<TEntity, TKey> x, EntityRef<TEntity, TKey> y)
        {
            if(ReferenceEquals(x, y))
            	return true;
            
            if(ReferenceEquals(x, null))
            	return false;

            return x.Equals(y);
        }
        
        public static bool operator !=(EntityRef<TEntity, TKey> x, EntityRef<TEntity, TKey> y)
        {
            if(ReferenceEquals(x, y))
            	return false;
            
            if(ReferenceEquals(x, null))
            	return true;
            
            return !x.Equals(y);
        }
        #endregion
        
    }
}
