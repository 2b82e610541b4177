/// <summary>
/// car category names
/// </summary>
public static class CarCategoryNames
{
    /// <summary>
    /// random car
    /// </summary>
	public const string Random = "Random";
    /// <summary>
    /// long texi
    /// </summary>
	public const string LongTaxi = "LongTaxi";
    /// <summary>
    /// normal taxi
    /// </summary>
	public const string Taxi = "Taxi";
}
