/*
 * Finds the first city-visiting trader whose professional the NPC manager can match to a runtime
 * professional. It then offers an action that spawns that professional's view and focuses it. With
 * no player, no manager or no match, Resolve returns null.
 */
using Brineria.Automation;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using BRARIMEX.Collections;

namespace Brineria.Game.Automation
{
	public class CaptureVisitors : AutomationUnit
	{
		public override IUnitAction Resolve( IAutomationActor actor )
		{
			var player = GameService.ActivePlayer;
			var npcManager = NpcManager.Mono;
			if( player == null || npcManager == null )
				return null;

			npcManager.UpdateRuntimeFromModel();
			// Borrowed from a lazy pool and handed back once the search ends, whether or not a
			// visitor was found.
			var visitors = DynamicArray<PlayerTrader>.Lazy.Get();
			player.Traders.GetCityVisitTraders( player.City.ID, visitors );

			RuntimeProfessional visitor = null;
			for( int i = 0; visitor == null && i < visitors.size; i++ )
			{
				var prof = visitors.array[ i ].Prof;
				if( prof != null )
					visitor = npcManager.GetProfessional( prof );
			} // for
			DynamicArray<PlayerTrader>.Lazy.Return( ref visitors );

			if( visitor == null )
				return null;

			return new UnitAction.Anonymous( () =>
			{
				visitor.TrySilentSpawnView();
				// Returns -1 when no view exists after the spawn attempt; otherwise it focuses and
				// returns 0.
				if( !visitor.HasView )
					return -1;
				visitor.Focuser.Focus( true );
				return 0;
			}, null );
		} // Resolve
	} // class CaptureVisitors
} // namespace Brineria.Game.Automation
