/*
 * Component that holds hint placement settings; each CreateOptions call copies the offsets, split
 * into x and y, and the wait time into a new HintOptions.
 */
using Brineria.Game;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Project.Game.UI.uGUI.Elements
{
    public class HintOptionElement : MonoBehaviour
    {
        public Vector2 relativeOffset;
        public Vector2 offset;
        public float waitTime;
        public GameObject follow;

        public HintOptions CreateOptions()
        {
            return new HintOptions()
            {
                xOffset = offset.x,
                yOffset = offset.y,
                xRelativeOffset = relativeOffset.x,
                yRelativeOffset = relativeOffset.y,
                waitTime = waitTime
            };
        }
    }
}
