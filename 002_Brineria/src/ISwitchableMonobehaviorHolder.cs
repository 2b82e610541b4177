/// <summary>
/// Holds named switchable behaviours, enables a named preset, or disables every behaviour.
/// </summary>
public interface ISwitchableMonobehaviorHolder 
{
    string HolderName { get; }

	System.Collections.Generic.List<SwitchableMonobehavior> SwitchableMonobehaviors { get; }

    void SetActive(string presetName);

    void DisableAll();
}
