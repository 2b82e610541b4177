/*
 * A UI element with a window type, an ID and a settable name.
 */
namespace Brineria.UI
{
    public interface IUIWindow :
        IUIElement
    {
        WindowType WindowType {get;}

        int ID { get;}
        string Name { get; set; }
    }
}
