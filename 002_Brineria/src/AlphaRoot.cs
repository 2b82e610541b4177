/*
 * A MonoBehaviour whose Start and Update methods are both empty.
 */
using UnityEngine;

public class AlphaRoot : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
