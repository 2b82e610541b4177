namespace Brineria.MVCS
{
    /// <summary>
    /// Holds signals from an emitter to its receivers.
    /// </summary>
    public interface ISignalContainer
    {
    }
}
