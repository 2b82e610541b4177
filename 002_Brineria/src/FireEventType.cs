/// <summary>
/// Different events types to send to Fire
/// </summary>
public enum FireEventType
{
    /// <summary>
    /// Achievement is 0, so it is the default event type.
    /// </summary>
    Achievement,
    AddToCart,
    AddToWishList,
    CheckoutStart,
    LevelComplete,
    Purchase,
    Rating,
    RegistrationComplete,
    Search,
    TutorialComplete,
    View,
}
