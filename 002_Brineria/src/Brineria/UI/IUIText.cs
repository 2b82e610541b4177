/*
 * A text element on a GameObject with a rich text toggle.
 */
namespace Brineria.UI
{
    public interface IUIText
    {
        UnityEngine.GameObject gameObject { get; }

        string Text{get; set;}
        bool RichText{get; set;}
    }
}
