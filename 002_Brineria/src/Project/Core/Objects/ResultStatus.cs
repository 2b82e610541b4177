/*
 * Outcome of an operation; Success is 0, the default.
 */
namespace Project.Core.Objects
{
    public enum ResultStatus
    {
        Success,
        Fail
    }
}
