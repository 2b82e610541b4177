namespace Brineria.ResourceSystem
{
    /// <summary>
    /// Byte retry modes built from bit values: 16 for now, 32 for schedule, plus 128 for async,
    /// giving 144 and 160.
    /// </summary>
    public enum JobRetryType : byte
    {
        Default = 0,
        Instantly = 1,
        Now = 16 + 0,
        NowAsync = 128 + 16,
        Schedule = 32 + 0,
        ScheduleAsync = 128 + 32,
    }
}
