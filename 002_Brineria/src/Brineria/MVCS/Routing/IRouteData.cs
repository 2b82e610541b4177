/*
 * Route values, data tokens and dynamic tokens, plus a memento for saving state.
 */
namespace Brineria.MVCS.Routing{
    public interface IRouteData{
        IRouteValues Values { get; }
        IRouteValues DataTokens{ get; }
        IRouteValuesReadOnly DynamicTokens { get; }

        IRouteDataMemento SaveState ();
    }
}
