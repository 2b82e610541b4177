/// <summary>
/// Contract pairing an Initialize method with an Initialized flag that callers can check.
/// </summary>
public interface IInizializable
{
	bool Initialized { get; }
	void Initialize();
}
