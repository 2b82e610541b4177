/*
 * Byte outcomes of retrying a job, numbered 1 to 5.
 */
namespace Brineria.ResourceSystem
{
    public enum JobRetryResult : byte
    {
        Schedule = 1,
        Wait = 2,
        Active = 3,
        Done = 4,
        Unrealizable = 5,
    }
}
