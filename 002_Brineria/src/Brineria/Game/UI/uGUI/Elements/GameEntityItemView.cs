/*
 * Renders one game entity with an icon, a localized name, a formatted count, a rare or normal
 * backing and a registered hover hint. Each subclass's SetData fills the shared item and entity
 * fields first and then calls the base SetData, which redraws through UpdateView. That order
 * matters because UpdateView reads both fields. The same item drives FlyToHUD, which sends the
 * count from this view's center to the matching HUD point. ValueColors holds shared text colors;
 * NormalTextColor is the fallback when the value element is not a Text.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.Symbols;
using UnityEngine.UI;
using UnityEngine;
using Brineria.UI;
using Brineria.ResourceSystem;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Jobs;
using Project.Game.UI.uGUI.Elements;
using BRARIMEX.Utility;
using System;

namespace Brineria.Game.UI.uGUI.Elements
{
    internal static class ValueColors
    {
        public static readonly Color NormalTextColor = new Color(74 / 255f, 113f / 255, 40f / 255),
            RareTextColor = new Color(184 / 255f, 104f / 255, 0f),
            MoneyColor = new Color(1f, 205f / 255, 0f),
            CoinsColor = new Color(253f / 255, 213f / 255, 213f / 255),
            ExpColor = new Color(129f / 255, 248f / 255, 1f),
            ReputationColor = new Color(249f / 255, 231f / 255, 176f / 255);

    }
    

    public class EntityCountItemRendererBase<TType> : ItemRenderer<TType>
    {        
        #region properties

        /// <summary>
        /// When set, the value shows the owned amount against item.count and takes precedence over
        /// cropCount and valueFormat.
        /// </summary>
        public bool showHaveCount;

        public ValueFormat valueFormat;

        /// <summary>
        /// Shows an empty value for a zero count instead of a formatted 0.
        /// </summary>
        public bool cropCount;

        protected Color defaultColor;

        /// <summary>
        /// Optional; applied after UpdateValue, so its text replaces the formatted count.
        /// </summary>
        public Func<GameEntityCount, string> formatter;
        #endregion

        #region fields

        public readonly Links _ = new Links();
        public GameEntityCount item = GameEntityCount.Void;
        public GameEntity entity = GameEntity.Void;

        #region UI

        public class Links : ButtonLinks
        {
            public GameObject NormalBack
            {
                get { return this["normal-back"]; }
            }

            public GameObject RareBack
            {
                get { return this["rare-back"]; }
            }
            
            public HintOptionElement HintOptions
            {
                get { return RequireComponentByObject<HintOptionElement>("hint-options"); }
            }
        }
        #endregion
        #endregion
        #region UIComponent

        protected override void OnInitialize()
        { 
            UILinks.InitLinks(_, gameObject);
            base.OnInitialize();
            Text text = _.Value as Text;
            defaultColor = text != null ? text.color : ValueColors.NormalTextColor;
            // Options come from a HintOptionElement on hint-options when one exists; otherwise
            // defaults with yRelativeOffset 1 and waitTime 0 are used.
            var hintOptions = _.HintOptions != null ? _.HintOptions.CreateOptions() : new HintOptions() { yRelativeOffset = 1f, waitTime = 0f };
            HintEnabled = true;
            // The hint reads entity through a live value each time it is evaluated, so it follows
            // later SetData calls without registering again; with no hint-options element no
            // follow transform is passed.
            HintManager.Mono.RegisterHint(this, HintManager.GameEntityHint, BRARIMEX.LiveValue.Create<GameEntity>(() => entity), hintOptions, _.HintOptions != null ? _.HintOptions.follow.RectTransform() : null);
        }

        protected void UpdateView()
        {
            UpdateValue();            
            _.Label.SetText( entity.Localize());
            GameResources.NextOverrideSprite(_.Icon, entity.AsObject() as IHaveIcon);

            if (_.NormalBack && _.RareBack) {
                UpdateBacks();
            }

            if (formatter != null) {
                _.Value.SetText(formatter(item));
            }
        }

        private void UpdateBacks()
        {
            bool rareEntity;
            ItemEntity item;
            if (entity.AsItem(out item)) {            
                // Items count as rare when IsRare or IsRecept; among other entities only Coins do.
                // Exactly one of the two backs ends up active.
                rareEntity = item.IsRare || item.IsRecept;
            }
            else {
                rareEntity = entity == GameEntity.Coins;
            }
            UnityTools.Activate(_.RareBack, rareEntity);
            UnityTools.Activate(_.NormalBack, !rareEntity);
        }

        public override void SetData(TType data)
        {            
            base.SetData(data);
            UpdateView();
        }

        private void UpdateValue()
        {
            // A missing value element or a Void item leaves the current text as it was.
            if (_.Value == null || item.IsVoid) return;

            string value;

            if (showHaveCount)
            {
                value = TextService.Formatters.ReqireHaveCount(Windows.ResourcesWindow.ResourceDataExt.HaveCount(item.entity), item.count);
            }
            else if (cropCount && item.count == 0)
            {
                value = string.Empty;
            }
            else
            {
                // RawNumber and any other format both produce plain numeric text.
                switch (valueFormat)
                {
                    case ValueFormat.CrossNumber:
                        value = TextService.Formatters.xNumber(item.count);
                        break;

                    case ValueFormat.PlusNumber:
                        value = TextService.Formatters.PlusNumber(item.count);
                        break;
                    case ValueFormat.RawNumber:
                        value = TextService.Formatters.Numeric(item.count);
                        break;
                    default:
                        value = TextService.Formatters.Numeric(item.count);
                        break;
                }
            }
            _.Value.SetText(value);
        }

        public void FlyToHUD(IFlyResourcesReceiver receiver = null)
        {
            // Void items, as in GameEntityItemView, and inactive views play nothing.
            if (item.IsVoid) return;

            if (isActiveAndEnabled)
            {
                var flyResources = WindowService.FlyResources;
                var source = RectTransform.CenterPoint();
                var IFlyResourceDestenation = WindowService.PlayerPropertiesHUD.GetDestenationPoint(item.entity, receiver);
                flyResources.Burst(item, source, IFlyResourceDestenation, 0.15f, 2f, false);
            }
        }

        public override void ReleaseResources()
        { 
            if (_.Icon != null)
            {
                // Clears the override sprite that UpdateView set from the entity's icon.
                GameResources.NextOverrideSprite(_.Icon, null);
            }            
        }

        #endregion ItemRenderer
    }

    public class GameEntityItemView : EntityCountItemRendererBase<GameEntity>
    {
        public override void SetData(GameEntity data)
        {
            // Only entity is set; item keeps its initial Void value, so the count text and
            // FlyToHUD do nothing for this view.
            entity = data;
            base.SetData(data);
        }
    }

    public class ProbableRewardItemItemView : EntityCountItemRendererBase<ProbableRewardItem>
    {
        public override void SetData(ProbableRewardItem data)
        {
            // Only data.Reward feeds the count and the entity shown.
            item = data.Reward;
            entity = item.entity;
            base.SetData(data);
        }
    }

    public class GameEntityCountItemView : EntityCountItemRendererBase<GameEntityCount>
    {
        public override void SetData(GameEntityCount data)
        {
            item = data;
            entity = data.entity;
            base.SetData(data);
        }
    }

    public class GameEntityTransferItemView : EntityCountItemRendererBase<GameEntityTransfer>
    {
        public override void SetData(GameEntityTransfer data)
        {
            // Shows the transferred item's count and entity.
            item = data.item;
            entity = data.item.entity;
            base.SetData(data);
        }
    }
}
