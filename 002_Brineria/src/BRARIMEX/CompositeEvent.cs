using System;

namespace BRARIMEX
{
	/// <summary>
	/// Fires its callback once, when listening has started and every ticket handed out has
	/// finished.
	/// </summary>
	public class CompositeEvent
	{
		protected readonly Action callback;
		protected int pending;
		protected bool listening;
		protected bool fired;

		public CompositeEvent(Action callback)
		{
			this.callback = callback;
		}

		public CompositeEventTicket GetTicket()
		{
			pending++;
			return new CompositeEventTicket(this);
		}

		public void StartListening()
		{
			listening = true;
			TryFire();
		}

		internal void Finish()
		{
			pending--;
			TryFire();
		}

		protected void TryFire()
		{
			if (fired || !listening || pending > 0)
				return;

			fired = true;
			if (callback != null)
				callback();
		}
	}
}
