namespace NodeCanvas
{
    /// <summary>
    /// Connection and graph state update status.
    /// </summary>
    public enum Status
    {
        ///The State Errored
        Error   = 4,

        ///The State has finished Successfully
        Success = 1,

        ///The State has finished with a Failure
        Failure = 0,

        ///The State is still Running
        Running = 2, 

        ///The connection is Resting
        Resting = 3
    }
}
