/// <summary>
/// Common analyzer lifecycle: start a pass, end it, and clear results.
/// </summary>
public interface IAnalyzer 
{
    void Start();
    void End();
    void Clear();
}
