/// <summary>
/// current state of asynchronous ticket
/// </summary>
public enum AsyncTicketStatus
{
    /// <summary>
    /// ticket is waiting for processing
    /// </summary>
	Active,
    /// <summary>
    /// ticket was finished and completion routine was executed
    /// </summary>
	Finished,
    /// <summary>
    /// error occured, ticket won't be processed any more and completion routine won't be execuetd
    /// </summary>
	Error,
    /// <summary>
    /// ticket was aborded and completion routine was performed with context containing status Aborted
    /// </summary>
	Aborted
}
