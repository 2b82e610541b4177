/*
 * Contract for caching revert info, with separate editor and runtime revert modes.
 */
namespace CinemaDirector.Helpers
{
    internal interface IRevertable
    {
        RevertInfo[] CacheState();
        RevertMode EditorRevertMode { get; set; }
        RevertMode RuntimeRevertMode { get; set; }
    }
}
