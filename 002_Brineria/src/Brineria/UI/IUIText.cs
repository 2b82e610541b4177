namespace Brineria.UI
{
    public interface IUIText
    {
        string Text{get; set;}
        bool RichText{get; set;}
    }
}
