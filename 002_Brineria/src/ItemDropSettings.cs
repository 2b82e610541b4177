/*
 * Component holding three inspector-editable float values for item drops: offset, time and maximum
 * size.
 */
using UnityEngine;

public class ItemDropSettings : MonoBehaviour {
    public float offset = 0.1f;
    public float time = 0.5f;
    public float maxSize = 0.6f;
}
