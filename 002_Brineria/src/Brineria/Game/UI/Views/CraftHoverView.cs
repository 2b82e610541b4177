/*
 * Shows one craft hover item by loading the state's icon into the SpriteRenderer on the child
 * object named "icon".
 */
using Brineria.ResourceSystem;
using Brineria.UI;
using UnityEngine;

namespace Brineria.Game.UI.Views
{
    #region CLASS DEFINITIONS
    public class CraftHoverView : UStateView<CraftHoverState, CraftHoverView.Links>
    {
        protected override void OnRender()
        {
            GameResources.NextSprite(@_.Icon, data.icon);
        }

        public class Links : UILinksStore
        {
            public SpriteRenderer Icon { get { return GetComponentByObject<SpriteRenderer>("icon"); } }
        }
    }
    #endregion
}
