namespace ParadoxNotion
{
    /// <summary>
    /// Light-weight Status. Used in situations where Failure | Success are the only valid results or implied
    /// </summary>
    public enum CompactStatus
    { 
        ///The State has finished with a Failure.
        Failure = 0,
        
        ///The State has has finished Successfully
        Success = 1
    }
}
