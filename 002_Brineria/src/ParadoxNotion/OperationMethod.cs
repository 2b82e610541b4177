/*
 * Arithmetic choices, from Set at 0 to Divide at 4.
 */
namespace ParadoxNotion
{
    /// <summary> Set/Add/Subtract/Multiply/Divide</summary>
    public enum OperationMethod
    {
        Set,
        Add,
        Subtract,
        Multiply,
        Divide
    }
}
