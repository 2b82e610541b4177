/*
 * Pools world-space icon objects, with one pool per icon name. GetIcon triggers Init, which builds
 * a hidden, inactive root kept across scene loads and a dictionary that creates a WorldIconPool
 * per name through CreateObjectPool. Each pool instantiates its prefab as a UIWorldObject under
 * the root, and returned icons are parented back under it.
 */
using UnityEngine;
using BRARIMEX.Collections;

namespace Brineria.Game.UI {
	public class WorldIconPool : Pool<UIWorldObject> {

		protected static bool hasInit;
		protected static GameObject root;
		protected static PoolDictionary<string, WorldIconPool, UIWorldObject> objectPools;

		public NameGameObject prefab;

		public WorldIconPool() : base( new QueueRepository<UIWorldObject>() ) { }
		public static UIWorldObject GetIcon( string iconName ) {
			// Init runs when Property.Set reports true for hasInit, and it must run before
			// objectPools is used.
			if( BRARIMEX.Property.Set( ref hasInit, true ) ) {
				Init();
			}

			return objectPools.TryGetObject( iconName, true );
		}

		protected static void Init() {
			root = new GameObject("[World Icons]") { hideFlags = HideFlags.NotEditable };
			// Because the root is inactive, icons parented under it, returned ones included, stay
			// hidden.
			root.SetActive( false );
			Object.DontDestroyOnLoad( root );

			objectPools = PoolDictionary.Create<string, WorldIconPool, UIWorldObject>( CreateObjectPool );
		}
		protected static WorldIconPool CreateObjectPool( PoolDictionary<string, WorldIconPool, UIWorldObject> creator, string iconName ) {
			NameGameObject prefab = ConfigService.UIConfig.GetPrefab( iconName );
			if( prefab != null && prefab.gameObject != null ) {
				return new WorldIconPool() { prefab = prefab };
			}

			// An unknown name still yields a pool built from the config's missingObject under the
			// requested name.
			Debug.LogError( string.Format("ERROR: prefab not exist: {0}", iconName) );
			return new WorldIconPool() {
				prefab = new NameGameObject() {
					gameObject = ConfigService.UIConfig.missingObject,
					name = iconName
				}
			};
		}

		public override UIWorldObject Create() {
			// Returns null when the prefab or its GameObject is missing, including a destroyed
			// Unity object, which the implicit bool check treats as false.
			if( prefab == null || !prefab.gameObject ) {
				return null;
			}
			GameObject obj = Object.Instantiate( prefab.gameObject );
			UIWorldObject icon = BRARIMEX.Utility.UnityTools.RequireComponent<UIWorldObject>( obj );
			icon.transform.parent = root.transform;
			icon.transform.localEulerAngles = Vector3.zero;
			// An icon named "arrow" gets the GameObject name "[arrow]".
			icon.name = string.Format("[{0}]", prefab.name);
			UIWorldObject.UpdateRenderers( icon );

			return icon;
		}

		protected override void OnReturn( UIWorldObject value ) {
			base.OnReturn( value );
			value.transform.parent = root.transform;
		}
	}
}
