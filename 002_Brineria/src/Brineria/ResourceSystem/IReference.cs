/*
 * Reference counting and notification: a referable counts refs and accepts subscribers, and a
 * reference is notified with a source.
 */
namespace Brineria.ResourceSystem
{
    public interface IReferable
    {
        int Refs {get;}
        bool Unsubscribe (object reference);
    }

    public interface IReferable<T> : IReferable
    {        
        void Subscribe (T reference);
    }

    public interface IReference<T>
    {       
        void Notify (T source);
    }

    public interface IReference : IReference<IResourceInfo>
    {
    }
}
