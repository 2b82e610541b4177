/*
 * Renders one ocean fest step as a reward cell whose backgrounds, lock icon, check mark and icon
 * tint reflect whether the step is current, complete or still locked.
 */
using Brineria.Game;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Windows.OceanFest
{
    public class OceanFestStepItem : EntityCountItemRendererBase<OceanFestStep>
    {
        public readonly OceanFestStepItemLinks __ = new OceanFestStepItemLinks();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(__, gameObject);
        }

        public override void SetData(OceanFestStep data)
        {
            // Assigned before base.SetData runs, so these fields already hold this step's entity
            // at that point.
            item = data.entity;
            entity = item.entity;

            base.SetData(data);

            @_.Label.SetText(TextService.OceanFest.UltimateRewardTitle);
            @_.Value.SetText(TextService.Formatters.PlusNumber(item.count));

            // A step is locked when neither current nor complete; locked steps get the default
            // background, lock icon, dimmed icon and no hint.
            var isLocked = !data.isCurrent && !data.isComplete;
            HintEnabled = !isLocked;

            __.BackActive.gameObject.Activate(data.isCurrent);
            __.BackDefault.gameObject.Activate(isLocked);
            __.Locked.gameObject.Activate(isLocked);
            @_.Icon.color = isLocked ? lockedColor : Color.white;

            // The done background appears only for complete steps that are not current, while the
            // check mark shows for every complete step.
            __.BackDone.gameObject.Activate(!data.isCurrent && data.isComplete);
            __.CheckMark.gameObject.Activate(data.isComplete);
        }

        /// <summary>
        /// Translucent black, alpha 69/255 (about 27%), used to dim locked icons.
        /// </summary>
        private static readonly Color lockedColor = new Color(0f, 0f, 0f, 69f / 255f);

        public class OceanFestStepItemLinks : UILinksStore
        {
            public GameObject BackDefault { get { return this["back-default"]; } }
            public GameObject BackActive { get { return this["back-active"]; } }
            public GameObject BackDone { get { return this["back-done"]; } }
            public GameObject CheckMark { get { return this["check-mark"]; } }
            public GameObject Locked { get { return this["locked"]; } }
            public IUIText Label { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
        }
    }
}
