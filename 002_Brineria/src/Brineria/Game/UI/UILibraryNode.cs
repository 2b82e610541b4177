/*
 * On Awake, registers each direct child in UILibrary.Library by its name, so later children or
 * nodes with the same name replace earlier entries.
 */
using UnityEngine;

namespace Brineria.Game.UI
{
    public class UILibraryNode : MonoBehaviour
    {
        protected virtual void Awake()
        {
            foreach (Transform child in transform)
            {
                UILibrary.Library[child.name] = child.gameObject;
            }
        }
    }
}
