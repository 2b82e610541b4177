/*
 * Tracks the status of one asynchronous operation, starting as Active. Abort and Finish set their
 * final status, raise their event, then dispose the ticket, so handlers run while it is still
 * undisposed. Start only sets HasStarted and can record an input.
 */
using System;
using BRARIMEX;

public class AsyncTicket : DisposableObject {
	public event Action 					Aborting	;
	public event Action 					Finishing	;
	public event Action 					Error		;
	public event Action						Starting	;

	public AsyncTicket() {
		AsyncTicketStatus = AsyncTicketStatus.Active;
	}

	public AsyncTicketStatus				AsyncTicketStatus	{ get; protected set; }

	public object 							Result				{ get; set; }

	public object 							Input				{ get; set; }

	public bool								HasStarted			{ get; protected set; }

	public void								Start				() 					{ HasStarted = true; }

	public void								Start				(object input)		{ Input = input; HasStarted = true; }

	public void								Abort				() {
		AsyncTicketStatus = AsyncTicketStatus.Aborted;
		if (Aborting != null) Aborting();
		Dispose(true);
	}

	public void								Finish				() {
		AsyncTicketStatus = AsyncTicketStatus.Finished;
		if (Finishing != null) Finishing();
		Dispose(true);
	}

	/// <summary>
	/// Only changes the status. No event is raised and the ticket is not disposed.
	/// </summary>
	public virtual void						FinishWithError		() 					{ AsyncTicketStatus = AsyncTicketStatus.Error; }
}
