namespace NodeCanvas.Framework
{
    /// <summary>
    /// Any object that can be assigned a Graph, implement this interface
    /// </summary>
    public interface IGraphAssignable
    {
        Graph nestedGraph {get; set;}
    }
}
