/*
 * Declares an empty Unity component with no fields or behaviour.
 */
using UnityEngine;
using WinTouches;

public class NGUIWinTouchInput : MonoBehaviour
{
}
