/*
 * Pools UICollectible components, each created on its own new GameObject with a back-reference to
 * this pool. Returned items are reparented under one hidden root that survives scene loads. The
 * root is created the first time Create runs, so OnReturn depends on Create having run at least
 * once. Single is the shared instance used across the game.
 */
namespace Brineria.Game.UI {
	using UnityEngine;
	using BRARIMEX;
	using BRARIMEX.Collections;

	public class UICollectiblePool : Pool<UICollectible> {
		#region Static Properties

		protected static bool hasInit;
		protected static GameObject root;
		protected static UICollectiblePool single = new UICollectiblePool();

		#endregion Static Properties

		#region Constructors

		public UICollectiblePool() : base(new QueueRepository<UICollectible>()) {
			maxFreeCount = 5;
		}

		#endregion Constructors

		#region Properties

		public static UICollectiblePool Single { get { return single; } }
		#endregion Properties

		#region Static Methods

		protected static void Init() {
			root = new GameObject("[UICollectibles]") { hideFlags = HideFlags.HideAndDontSave };
			Object.DontDestroyOnLoad(root);
		}

		#endregion Static Methods

		#region Methods

		public override UICollectible Create() {
			// Init runs when Property.Set reports true while setting hasInit. This creates the
			// root that OnReturn needs before any item is parked under it.
			if (Property.Set(ref hasInit, true)) { Init(); }

			GameObject obj = new GameObject("[UICollectible]");
			UICollectible ci = obj.AddComponent<UICollectible>();
			ci.pool = this;

			return ci;
		}

		protected override void OnReturn(UICollectible value) {
			value.transform.parent = root.transform;
			base.OnReturn(value);
		}
		#endregion Methods

	}
}
