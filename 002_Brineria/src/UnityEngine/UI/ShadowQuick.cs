/*
 * Shadow subclass that adds no members and behaves exactly as Shadow.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class ShadowQuick: Shadow
    {
        
    }
}
