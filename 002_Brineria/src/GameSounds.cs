/// <summary>
/// Holds game sounds names.
/// </summary>
public static class GameSounds
{
    /// <summary>
    /// Audio clip "hey_boy".
    /// </summary>
    public const string HeyBoy = "hey_boy";

    /// <summary>
    /// Audio clip "hey_girl".
    /// </summary>
    public const string HeyGirl = "hey_girl";

    /// <summary>
    /// Audio clip "LevelUp1".
    /// </summary>
    public const string LevelUp = "LevelUp1";

    /// <summary>
    /// Audio clip "new_chapter".
    /// </summary>
    public const string NewChapter = "new_chapter";

    /// <summary>
    /// Audio clip "click_camera_shutter".
    /// </summary>
    public const string ClickCameraShutter = "click_camera_shutter";

    /// <summary>
    /// Audio clip "construct_drop".
    /// </summary>
    public const string ConstructDrop = "construct_drop";

    /// <summary>
    /// Audio clip "construct_raise".
    /// </summary>
    public const string ConstructRaise = "construct_raise";

    /// <summary>
    /// Audio clip "happy_people".
    /// </summary>
    public const string HappyPeople = "happy_people";

    /// <summary>
    /// Audio clip "car_engine_start".
    /// </summary>
    public const string CarEngineStart = "car_engine_start";

    /// <summary>
    /// Audio clip "Contract1".
    /// </summary>
    public const string Contract = "Contract1";

    /// <summary>
    /// Audio clip "venturecomplete".
    /// </summary>
    public const string VentureComplete = "venturecomplete";

    /// <summary>
    /// Audio clip "atm_fireworks".
    /// </summary>
    public const string Fireworks = "atm_fireworks";

    /// <summary>
    /// Audio clip "Money1".
    /// </summary>
    public const string Money = "Money1";

    /// <summary>
    /// Audio clip "clear_tree".
    /// </summary>
    public const string ClearTree = "clear_tree";
}
