using UnityEngine;

/// <summary>
/// A behaviour a holder turns on and off by preset.
/// </summary>
public class SwitchableMonobehavior : MonoBehaviour
{
}
