using System.Collections.Generic;
using System.Linq;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
    /// <summary>
    /// uGUIRayastExclude - is an ICanvasRaycastFilter that prevents the targeted Graphic from allowing further casting
    /// This class does not prevent OnPointer Events from occuring, thus the Graphic must block them either with a button or by itself
    /// by implementing ICanvasRaycastFilter
    /// </summary>
    public class uGUIRaycastExclude : MonoBehaviour, ICanvasRaycastFilter
    {
        /// <summary>
        /// Shared buffer, cleared after each use; only safe to use from the main thread.
        /// </summary>
        protected static readonly List <Graphic> Graphics = new List<Graphic>();

        /// <summary>
        /// Adds the exclude filter to every Graphic under the component, inactive ones included.
        /// </summary>
        public static void CreateHierarchy(Component component)
        {
            if(!component)
            {
                return;
            }

            component.GetComponentsInChildren(true, Graphics);
            Graphics.ForEach(x => x.RequireComponent<uGUIRaycastExclude>());
            Graphics.Clear();
        }
        
        /// <summary>
        /// Is the raycast location valid.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="eventCamera">The event camera.</param>
        /// <returns></returns>
        public bool IsRaycastLocationValid(Vector2 position, Camera eventCamera)
        {//cast a caster
            // While this component is enabled the location is rejected, so the raycast goes
            // through; disabling it lets hits count again.
            return this && !enabled;
        }
    }
}
