/*
 * Per-frame callback contracts: each runtime component kind gets one hook for update, late update,
 * fixed update, GUI or end of frame. ITickReceiver instead takes an explicit delta time and
 * exposes an event.
 */
namespace Brineria
{
    public interface IUpdateComponent : System.IDisposable, IComponent, IRuntimeComponent, IInitializeComponent
    {
        void OnUpdate();
    }
    public interface ILateUpdateComponent : System.IDisposable, IComponent, IRuntimeComponent, IInitializeComponent
    {
        void OnLateUpdate();
    }
    public interface IFixedUpdateComponent : System.IDisposable, IComponent, IRuntimeComponent, IInitializeComponent
    {
        void OnFixedUpdate();
    }
    public interface IGUIComponent : System.IDisposable, IComponent, IRuntimeComponent, IInitializeComponent
    {
        void OnCustomGUI();
    }
    public interface IEndOfFrameComponent : System.IDisposable, IComponent, IRuntimeComponent, IInitializeComponent
    {
        void OnEndOfFrame();
    }
    public interface ITickReceiver : IComponent
    {
        /// <summary>
        /// Handlers get the receiver and a float, matching the Tick signature.
        /// </summary>
        event System.Action<ITickReceiver, float> Ticked;
        void Tick(float deltaTime);
    }
}
