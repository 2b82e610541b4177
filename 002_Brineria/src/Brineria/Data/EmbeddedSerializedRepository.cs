/*
 * Extends the in-memory keyed repository so that references to entities can either look them up or
 * rebuild them on demand. Ref hands out RepositoryEntityRef objects that carry the repository's
 * current policy. Reading their Entity calls Find, or calls Recover when the policy prefers
 * recovery. Recover returns the stored entity for a key if there is one. Otherwise it creates a
 * new instance, fills its primary key and any given attributes through the patcher from
 * GetPatcher, then saves it so indexes are updated and later lookups find it.
 */
using Common.Logging;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Serialization;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Data
{
	/// <summary>
	/// Int-keyed variant; when no comparer is passed it supplies Int32Comparer.Default to the base.
	/// </summary>
	public abstract class EmbeddedSerializedRepository<TEntity>
		: EmbeddedSerializedRepository<TEntity, int>
	{
		protected EmbeddedSerializedRepository(System.Collections.Generic.IEqualityComparer<int> comparer = null)
			: base(comparer ?? BRARIMEX.Int32Comparer.Default) {}
	}

	public abstract class EmbeddedSerializedRepository<TEntity, TKey>
		: EmbeddedRepository<TEntity, TKey>
		, ISerializeableRepository<TEntity, TKey>
    {
        /// <summary>
        /// Holds only a key and a policy, not the entity, so every read of Entity looks the key up
        /// again in the owning repository.
        /// </summary>
        protected sealed class RepositoryEntityRef	: EntityRef<TEntity, TKey>
        {
            TKey												_key;
            
            IRefPolicy											_policy;
            
            readonly EmbeddedSerializedRepository<TEntity, TKey>	_repository;
            
            public RepositoryEntityRef(EmbeddedSerializedRepository<TEntity, TKey> repository, TKey key)
            {
                _repository  = repository;
                _key = key;
            }

            /// <summary>
            /// <para>Defines how is that reference actually treated when trying to recover entity.</para>
            /// </summary>
            public override IRefPolicy Policy
            {
            	get { return _policy; }
            	set { _policy = value; }
            }

            /// <summary>
            /// <para>Primary key of entity that this reference is linked to.</para>
            /// </summary>
            public override TKey Key
            {
                get
                {
                	return _key;
                }
                set
                {
                	_key = value;
                }
            }

            /// <summary>
            /// <para>Retrieves current reference instance or the one that it represents.</para>
            /// </summary>
            public override TEntity Entity
            {
                get
                {                	
                	// With PreferRecovery set, a key that is not stored yields a newly created and
                	// saved entity instead of the default value.
                	if(_policy.PreferRecovery)
                		return _repository.Recover(_key);

                	return _repository.Find(_key);
               	}
                set
                {
                	// Only the key is kept; assigning null resets the key to default(TKey).
                	_key = (object)value == null ? default(TKey) : _repository.GetKey(value);
               	}
            }

            /// <summary>
            /// <para>Clones this instance and creates new EntityRef instance that has same primary key and policy as parent</para>
            /// </summary>
            public override object Clone()
            {
                // The copy shares the same policy instance, so changes made to that policy object
                // show through both references.
                return new RepositoryEntityRef(_repository, _key){_policy = _policy};
            }

            protected override bool AreEqualKeys(TKey x, TKey y)
            {
                // Uses the repository's comparer, so two references match exactly when the
                // dictionary would treat their keys as the same.
                return _repository.keyComparer.Equals(x, y);
            }
        }


        protected IRefPolicy							refPolicy;
        /// <summary>
        /// Static readonly, so one instance exists per closed generic type and is shared by every
        /// repository of that type that has not replaced RefPolicy; changing its flag affects them
        /// all.
        /// </summary>
        static readonly IRefPolicy				defaultRefPolicy = new RefPolicy { PreferRecovery = false };
        
     	public Signal<TEntity>				onRecover;

        protected EmbeddedSerializedRepository(System.Collections.Generic.IEqualityComparer<TKey> comparer = null)
            : base(comparer)
        {
            refPolicy = defaultRefPolicy;
        }

        protected abstract IEntityPatcher	GetPatcher();

		public IRefPolicy RefPolicy
		{
			get { return refPolicy; }
			set { refPolicy = value; }
		}
        
        public TEntity Fetch(IPackReadOnly attributes)
        {
            throw new System.NotImplementedException("Fetch not implemented yet!");
        }
        public TEntity Create(IPackReadOnly attributes)
        {
            throw new System.NotImplementedException("Create not implemented yet!");
        }

        public TEntity Recover(TKey key, IPackReadOnly attributes = null)
        {
            var recovered = Find(key);
            if((object)recovered != null)
            	return recovered;
            
            recovered = CreateEntity();
            if((object)recovered == null)
            	return default(TEntity);
            
            Populate(recovered, key, attributes);
            // Save goes through GetKey, so the key read back from the populated entity decides
            // where it is stored, and OnSave then adds it to every index.
            Save(recovered);
            
            return recovered;
        }

        /// <summary>
        /// References get the policy object held at creation time; assigning a new RefPolicy later
        /// does not change references already handed out.
        /// </summary>
        public override EntityRef<TEntity, TKey> Ref(TKey key)
        {
            return new RepositoryEntityRef(this, key){Policy = refPolicy};
        }
        
		protected void Populate(TEntity entity, TKey primaryKey, IPackReadOnly attributes)
		{
			var patcher			= GetPatcher();
			var primaryAttrKey	= patcher.PrimaryKey;
			
			// The primary key is written first, wrapped as a generic pack value; a failure is only
			// logged, so the entity is still populated and saved.
			if(!patcher.SetProperty(entity, primaryAttrKey, PackValue.Generic(primaryKey)))
				LogUtils.Log(log, LogLevel.Fatal, "Unable to set primary key '{0}' of entity '{1}'", primaryAttrKey, entity);
			
			// Each attribute is set on its own; a faulty result is logged and the remaining
			// attributes are still applied.
			if(attributes != null && attributes.Count > 0)
               	foreach(var key in attributes.Keys)
				{
					var value	= attributes[key];
					var result	= patcher.SetProperty(entity, key, value);
					
					if(result.Faulty)
						LogUtils.Log(log, LogLevel.Error, "Error while trying to set property '{0}' of entity '{1}'", key, value);
				}
		}

        /// <summary>Creates new entity instance</summary>
        /// <returns>Entity instance or null if problem occured.</returns>
        protected TEntity CreateEntity()
        {
        	// Needs a public parameterless constructor on TEntity; without one Activator throws.
        	var entity = System.Activator.CreateInstance<TEntity>();
        	
        	if((object)entity == null)
        		LogUtils.Log(log, LogLevel.Fatal, "Unable to create entity of type: '{0}'", typeof(TEntity));
        	
        	return entity;
        }

    }
}
