/*
 * Outline subclass that adds no members and behaves exactly as Outline.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class OutlineQuick: Outline
    {
        
    }
}
