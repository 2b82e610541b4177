/*
 * Comparison choices, from EqualTo at 0 to LessOrEqualTo at 4.
 */
namespace ParadoxNotion
{
    /// <summary> Compare options</summary>
    public enum CompareMethod
    {
        EqualTo,
        GreaterThan,
        LessThan,
        GreaterOrEqualTo,
        LessOrEqualTo
    }
}
