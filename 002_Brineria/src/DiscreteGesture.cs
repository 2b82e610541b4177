/*
 * Empty Gesture subclass that constrains which gestures discrete recognizers accept.
 */
using UnityEngine;

public class DiscreteGesture : Gesture {
}
