/// <summary>
/// Contract for an event identified only by its name.
/// </summary>
public interface IFluentEvent {
    string Name { get; }

}
