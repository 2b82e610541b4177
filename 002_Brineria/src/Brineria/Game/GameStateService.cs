/*
 * Exposes one lazily created shared instance through Mono, holding a PropertyCollectionUnion that
 * callers may read or replace.
 */
using Brineria.Collections;
namespace Brineria.Game
{
	public class GameStateService
	{
		static GameStateService _mono;
		
		protected PropertyCollectionUnion union = new PropertyCollectionUnion();
		
		public GameStateService()
		{
		}

		public static GameStateService Mono { get { return _mono ?? (_mono = new GameStateService()); } }

		public PropertyCollectionUnion Union 
		{
			get { return union; }
			set { union = value; }
		}
	}
}
