/// <summary>
/// area purpose types
/// </summary>
public enum AreaPurpose
{
    /// <summary>
    /// none of the below
    /// </summary>
    None = 0,
    /// <summary>
    /// city
    /// </summary>
    City = 1,
    /// <summary>
    /// industrial
    /// </summary>
    Industrial = 2,
    /// <summary>
    /// electricity
    /// </summary>
    Electricity = 3,
    /// <summary>
    /// any possible
    /// </summary>
    Any = 4,
    /// <summary>
    /// water + coast
    /// </summary>
    WaterCoast = 5,
    /// <summary>
    /// beach 
    /// </summary>
    Beach = 6,
    /// <summary>
    /// village
    /// </summary>
    Village = 7,
    /// <summary>
    /// ecology
    /// </summary>
    Ecology = 8,
    /// <summary>
    /// villa
    /// </summary>
    Villa = 9,
    /// <summary>
    /// water
    /// </summary>
    Water = 10,
    /// <summary>
    /// water for pets
    /// </summary>
    WaterPets = 11,
    /// <summary>
    /// Max is 12, the number of purposes before it, so it can bound loops and arrays.
    /// </summary>
    Max = 12,
}
