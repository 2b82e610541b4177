namespace Brineria.Motion
{
    /// <summary>
    /// Byte flags, one bit per style; Default is 0, meaning none set.
    /// </summary>
    public enum PlayStyle : byte
    {
        Default = 0,
        Once    = 1 << 0,   // no one or no loop or stop of playing
        Loop    = 1 << 1,   // reset to zero time when ides
        PingPong= 1 << 2,   // reverse the time when ides
        Forever = 1 << 3,   // forever playing 
    }
}
