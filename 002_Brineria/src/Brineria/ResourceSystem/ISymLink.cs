namespace Brineria.ResourceSystem
{
    /// <summary>
    /// An asset that stands for another object; resolving follows it to that object.
    /// </summary>
    public interface ISymLink
    {
        object AsObject();
    }
}
