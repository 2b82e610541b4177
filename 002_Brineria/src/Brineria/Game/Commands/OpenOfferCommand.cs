/*
 * Routes OfferEvent.SHOW_INVOKE to Execute, which queues the offer window only while a player is
 * active and in the default city. After a 0.1 delay, the queued entry emits SHOW, fills and
 * focuses the window, and completes when the window closes.
 */
using System.Collections;
using Brineria.Collections;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;

namespace Brineria.Game.Commands
{
    public class OpenOfferCommand : EventController
    {
	    public OpenOfferCommand()
	    {
		    // Subscribes in its constructor through Route, rather than overriding Execute as the
		    // event commands do.
		    this.Route<PlayerOffer>(OfferEvent.SHOW_INVOKE, Execute);
	    }

	    static OpenOfferCommand()
	    {
		    BRARIMEX.Factory.Initialize(typeof(OpenOfferCommand), () => new OpenOfferCommand());
	    }
    	
	    public void Execute(PlayerOffer offer)
	    {
			Player player = GameService.ActivePlayer;
		    // Offers invoked with no player, or outside the default city, are dropped rather than
		    // deferred.
		    if (player == null || !player.OnDefaultCity())
		    {
			    return;
		    }
			var obj = new GameQueueObject();
		    obj.Priority = 0;
		    obj.Context = WindowService.OfferWindow;
		    obj.Delay = 0.1f;
		    obj.Func = x => {
				OfferEvent.SHOW.Emit(offer);
				WindowService.OfferWindow.ShowOffer(offer);
				WindowService.OfferWindow.Focus();
				WindowService.OfferWindow.Events.AddEvent(uGUIObject.EVENT_CLOSE, d => x.Complete(), EventList.Extra.YOLO);
		    };
		    Brineria.UI.WindowSystem.Mono.Queue.Enqueue(obj);
	    }
    }
}
