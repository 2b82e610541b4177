using BRARIMEX.Core.Util;
using BRARIMEX.Core.Reactive;
using BRARIMEX.Schedulers;
using UnityEngine;
using WinTouches;

/// <summary>
/// Holds no members.
/// </summary>
public class NGUIWinTouchInput : MonoBehaviour
{
}
