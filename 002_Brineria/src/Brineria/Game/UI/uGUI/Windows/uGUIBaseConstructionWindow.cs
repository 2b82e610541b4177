/*
 * Repaints from BaseConstructionWindowData: each worker the building requires becomes a row cloned
 * on demand from a hidden template under NEEDS, showing the owned count against the needed count.
 * Rows are kept in needs and only ever grow; rows past the current required list are hidden rather
 * than destroyed, so a later repaint can reuse them. The hire, see-items and open buttons hand the
 * window to the BaseConstructionWindow tools, and the open button shows only when those tools say
 * the base can open.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
    /// <summary>
    /// A building whose base waits for its workers: each worker it needs with the count owned, a hire
    /// and a see-items button while one is missing, and the open button once the base can open.
    /// </summary>
    public class uGUIBaseConstructionWindow : uGUIWindow, IBaseConstructionWindow
    {
        public readonly Linker _ = new Linker();

        /// <summary>
        /// One entry per cloned row, in the same order as the building's required items.
        /// </summary>
        protected readonly List<NeedLinks> needs = new List<NeedLinks>();

        public BaseConstructionWindowData Data
        {
            get { return GetLazyViewDataAs<BaseConstructionWindowData>(); }
        }

        public BaseConstructionWindow Tools
        {
            get { return BaseConstructionWindow.Mono; }
        }

        protected override void OnInitialize()
        {
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            // The first child of NEEDS is the template each need is cloned from; it stays hidden.
            _.Needs.transform.GetChild(0).gameObject.SetActive(false);

            // The handlers use links through _, so they are subscribed only after InitLinks has
            // bound it to this game object.
            _.X.Events.TrySubscribe(EventTriggerType.PointerClick, x => this.Close(true));
            _.Open.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.OpenConstructionBase(this));
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            var construction = Data.Construction;
            // With no construction nothing is painted, and the texts and rows from the previous
            // repaint stay as they were.
            if (construction == null)
                return;

            var required = construction.GetBuilding().RequireItems;
            var inventory = Data.Player.Inventory;

            uGUITools.SetText(_.TitleText, ViewTools.construction.GetDisplayName(construction));
            uGUITools.SetText(_.DescriptionText, TextService.BaseConstructionWindow.Description);

            // Grows the rows to at least the required count: with 3 rows and 5 required items,
            // rows 3 and 4 are added.
            while (needs.Count < required.Count)
                needs.Add(AddNeed(needs.Count));

            // Loops over every row rather than over the required list, so rows left from a longer
            // list fall into the null case and are hidden.
            for (int i = 0; i < needs.Count; i++)
            {
                var need = required.GetByIndex(i);
                var links = needs[i];
                links.SetVisible(need != null);
                if (need == null)
                    continue;

                var owned = inventory.Count(need);
                var missing = owned < need.Count;
                uGUITools.SetText(links.NameText, Lang.GetText(need.GetItem().Name));
                // The owned count is capped at the need, so owning 7 of 5 shows "5/5" rather than
                // "7/5".
                uGUITools.SetText(links.CountText, string.Format("{0}/{1}", Math.Min(owned, need.Count), need.Count));
                // Only a worker some collection awards can be hired or have its items shown.
                var canHire = missing && FindCollection(need) != null;
                links.Hire.GameObject.SetActive(canHire);
                links.Hire.Label.SetText(TextService.BaseConstructionWindow.Hire);
                links.SeeItems.GameObject.SetActive(canHire);
                links.SeeItems.Label.SetText(TextService.BaseConstructionWindow.SeeItems);
            }

            // Whether the base can open is decided by the tools, not by the counts painted above.
            _.Open.GameObject.SetActive(Tools.CanOpenBase(this));
            _.Open.Label.SetText(TextService.BaseConstructionWindow.OpenBuilding);
        }

        protected NeedLinks AddNeed(int index)
        {
            // Clones the hidden template, the first child, into the same container and shows the
            // clone.
            var entry = _.Needs.transform.GetChild(0).gameObject.CloneTo(_.Needs);
            entry.SetActive(true);

            var links = new NeedLinks();
            UILinks.InitLinks(links, entry);
            // The handlers capture the row index, not the item, and look the required item up
            // again at click time, so a reused row acts on whatever item now sits at that index.
            links.Hire.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.Hire(this, FindCollection(Need(index))));
            links.SeeItems.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.SeeItems(this, Need(index).ItemID));
            return links;
        }

        protected ItemCount Need(int index)
        {
            return Data.Construction.GetBuilding().RequireItems[index];
        }

        protected ItemCollectionEntity FindCollection(ItemCount worker)
        {
            // Matches on the award's item id; when no collection awards the worker the repaint
            // hides that row's hire and see-items buttons.
            return Data.Collections.Find(x => x.Award.ItemID == worker.ItemID);
        }

        public class Linker : UILinksStore
        {
            public Text TitleText => GetComponentByObject<Text>("TITLE_TEXT");
            public Text DescriptionText => GetComponentByObject<Text>("DESCRIPTION_TEXT");
            public GameObject Needs => RequireContainer("NEEDS");
            public ButtonLinks Open => RequireLinks<ButtonLinks>("OPEN_BUTTON");
            public ButtonLinks X => RequireLinks<ButtonLinks>("X_BUTTON");
        }

        public class NeedLinks : UILinksStore
        {
            public Text NameText => GetComponentByObject<Text>("NAME_TEXT");
            public Text CountText => GetComponentByObject<Text>("COUNT_TEXT");
            public ButtonLinks Hire => RequireLinks<ButtonLinks>("HIRE_BUTTON");
            public ButtonLinks SeeItems => RequireLinks<ButtonLinks>("SEE_ITEMS_BUTTON");
        }
    }
}
