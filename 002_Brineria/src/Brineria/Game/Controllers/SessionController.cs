/*
 * Ends the current session on pause, on quit and when a player switch begins, and starts one on
 * resume and after the switch. It hooks the runtime pause and quit events in its constructor and
 * removes them in Dispose.
 */
using Brineria.Game.Events;
using Brineria.MVCS;
using BRARIMEX;
using static BRARIMEX.Process;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game.Controllers
{
	public class SessionController : TinyDisposableObject, IEventInjection, IInjectable, IService
	{
		protected SessionService sessionService;

		/// <summary>
		/// These hooks run before Inject, so StartSession and CompleteSession check sessionService
		/// for null in case a runtime event arrives first.
		/// </summary>
		public SessionController()
		{
			Runtime.Main.OnPause += this.OnPause;
			Runtime.Main.OnQuit += this.OnQuit;
		}

		public void Inject(IContext context)
		{
			context.AutoWire(ref this.sessionService);
		}

		public void InjectEvents(IEventDispatcher dispatcher)
		{
	        dispatcher.Tie(PlayerEvents.SWITCHING, this.CompleteSession);
	        dispatcher.Tie(PlayerEvents.SWITCH, this.StartSession);
		}

		protected void OnPause(bool pause)
		{
			if (pause)
			{
				this.CompleteSession();
			}
			else
			{
				this.StartSession();
			}
		}
        
        protected void OnQuit()
        {
            this.CompleteSession();
        }

		protected void StartSession()
		{
            if (this.sessionService != null)
            {
                this.sessionService.StartSession();
            }
		}

		protected void CompleteSession()
		{			
		    if (this.sessionService != null)
            {
                this.sessionService.CompleteSession();
            }
		}

		/// <summary>
		/// Removing the handlers stops the runtime from keeping this object reachable or calling it
		/// after disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			Runtime.Main.OnPause -= this.OnPause;
			Runtime.Main.OnQuit -= this.OnQuit;
		}
	}
}
