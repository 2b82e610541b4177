/*
 * Pools instances of an effect prefab loaded from Resources by path. The prefab is loaded on the
 * first Create and cached, and each pooled instance is a clone that carries a PoolComponent.
 */
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brineria.Game
{
	public class EffectPool : Pool<PoolComponent>
	{
		protected string path;
		protected GameObject effect;

		public EffectPool( string path, IPoolRepository<PoolComponent> repository ) : base( repository )
		{
			this.path = path;
		}

		public string Path { get { return path; } set { path = value; } }

		public GameObject Effect { get { return effect; } }

		public override PoolComponent Create()
		{
			// A failed load leaves effect null. The next Create then retries the load, and it
			// returns null until a load succeeds.
			if( effect == null )
			{
				effect = Resources.Load<GameObject>( path );
			}

			if( effect == null )
			{
				return null;
			}

			var clone = UnityTools.Clone( effect );

			var component = UnityTools.RequireComponent<PoolComponent>( clone );

			component.name = string.Format( "[{0}]", effect.name );

			return component;
		}
	}
}
