/*
 * Switches one window between two lists: the professional collections, and the items the active
 * collection needs. FocusWorker picks the collection whose award is the worker and switches the
 * layout; OnRepaint shows the item list only when that layout is set and a collection was found,
 * otherwise it falls back to the workers list. Both lists clone boxes on demand from a hidden
 * first child, keep them for reuse and hide boxes past the current data. Hiring goes through
 * GameState and repaints only when it succeeds.
 */
using System.Collections.Generic;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
    /// <summary>
    /// The professionals: the workers layout lists the collections that hire them, and the worker
    /// items layout lists what the active one needs, each item to buy or to find, and hire once all
    /// are owned.
    /// </summary>
    public class uGUIProfsWindow : uGUIWindow, IProfsWindow
    {
        public readonly Linker _ = new Linker();

        protected readonly List<uGUIWorkersLayoutBoxEntry> workers = new List<uGUIWorkersLayoutBoxEntry>();
        protected readonly List<uGUIWorkerItemBox> items = new List<uGUIWorkerItemBox>();

        /// <summary>
        /// Holds the enum's default until SetLayout runs; SetLayout only marks the window dirty,
        /// and the next repaint applies the layout.
        /// </summary>
        protected ProfsWindowTools.Layout layout;
        protected ItemCollectionEntity activeCollection;

        public ProfsWindowData Data
        {
            get { return GetLazyViewDataAs<ProfsWindowData>(); }
        }

        public ItemCollectionEntity ActiveCollection
        {
            get { return activeCollection; }
        }

        public ProfsWindowTools Tools
        {
            get { return ProfsWindowTools.Mono; }
        }

        public void SetLayout(ProfsWindowTools.Layout layout)
        {
            this.layout = layout;
            SetDirty();
        }

        public void FocusWorker(int workerID)
        {
            // When no collection awards this worker, activeCollection is left null; the layout
            // still switches, but OnRepaint then shows the workers list.
            activeCollection = Data.Collections.Find(x => x.Award.ItemID == workerID);
            SetLayout(ProfsWindowTools.Layout.WorkerItems);
        }

        protected override void OnInitialize()
        {
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            // The first child of each list is the template its entries are cloned from; it stays hidden.
            _.Workers.transform.GetChild(0).gameObject.SetActive(false);
            _.Items.transform.GetChild(0).gameObject.SetActive(false);

            _.X.Events.TrySubscribe(EventTriggerType.PointerClick, x => this.Close(true));
            _.Hire.Events.TrySubscribe(EventTriggerType.PointerClick, x =>
            {
                // Repaints only when GameState reports the hire went through, so the counts and
                // the hire button are refreshed.
                if (GameState.Hire(activeCollection))
                    Repaint();
            });
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            // Both conditions are needed, because RepaintItems dereferences activeCollection.
            var workerItems = layout == ProfsWindowTools.Layout.WorkerItems && activeCollection != null;
            _.Workers.SetActive(!workerItems);
            _.WorkerItems.SetActive(workerItems);

            if (workerItems)
                RepaintItems();
            else
                RepaintWorkers();
        }

        protected void RepaintWorkers()
        {
            uGUITools.SetText(_.TitleText, TextService.ProfsWindow.Title);

            var professionals = GameData.GetProfessionals();
            // Adds boxes until there are as many as professionals: with 2 boxes and 4
            // professionals, two are cloned.
            while (workers.Count < professionals.Count)
            {
                var box = AddEntry<uGUIWorkersLayoutBoxEntry>(_.Workers);
                box.Window = this;
                // The listener reads the box's current collection at click time, so a reused box
                // focuses the worker it now shows.
                box.BoxClickEvent.AddListener(x => FocusWorker(x.Collection.Award.ItemID));
                workers.Add(box);
            }

            // Loops over every box, so boxes beyond the current professionals get a null
            // collection and are hidden.
            for (int i = 0; i < workers.Count; i++)
            {
                var collection = professionals.GetByIndex(i);
                workers[i].gameObject.SetActive(collection != null);
                workers[i].Collection = collection;
                workers[i].SetDirty();
            }
        }

        protected void RepaintItems()
        {
            var worker = activeCollection.Award.Item.AsItem();
            uGUITools.SetText(_.TitleText, Lang.GetText(worker != null ? worker.Name : null));

            var required = activeCollection.Items;
            while (items.Count < required.Count)
            {
                var box = AddEntry<uGUIWorkerItemBox>(_.Items);
                // These handlers read activeCollection when they fire, so boxes created while one
                // worker was active act for whichever worker is active at the click.
                box.BuyEvent += x => Tools.BuyItem(this, x.Entity.GetItem());
                box.FindEvent += x => Tools.FindWorkerItem(activeCollection, x.Entity);
                items.Add(box);
            }

            var inventory = Data.Player.Inventory;
            for (int i = 0; i < items.Count; i++)
            {
                var need = required.GetByIndex(i);
                var box = items[i];
                box.gameObject.SetActive(need != null);
                if (need == null)
                    continue;

                var item = need.GetItem();
                box.Entity = need;
                uGUITools.SetText(box.txtName, Lang.GetText(item.Name));
                // Unlike a capped display, owning 7 of 5 shows "7/5" here.
                uGUITools.SetText(box.txtCount, string.Format("{0}/{1}", inventory.Count(need), need.Count));
                uGUITools.SetText(box.txtFind, TextService.ProfsWindow.ClickToFind);
                // "N0" prints no decimals and groups thousands in the current culture, so 1500
                // becomes "1,500" under en-US.
                uGUITools.SetText(box.itemCost, item.CoinsPrice.ToString("N0"));
                box.SetDirty();
            }

            // The hire button's visibility comes from the tools, not from the counts painted
            // above.
            _.Hire.GameObject.SetActive(Tools.CanHire(activeCollection));
            _.Hire.Label.SetText(TextService.ProfsWindow.Hire);
        }

        protected T AddEntry<T>(GameObject list) where T : Component
        {
            // The clone is added to the same list as its template, and RequireComponent returns
            // its T.
            var entry = list.transform.GetChild(0).gameObject.CloneTo(list);
            entry.SetActive(true);
            return entry.RequireComponent<T>();
        }

        public class Linker : UILinksStore
        {
            public Text TitleText => GetComponentByObject<Text>("TITLE_TEXT");
            public GameObject Workers => RequireContainer("WORKERS");
            public GameObject WorkerItems => RequireContainer("WORKER_ITEMS");
            public GameObject Items => RequireContainer("ITEMS");
            public ButtonLinks Hire => RequireLinks<ButtonLinks>("HIRE_BUTTON");
            public ButtonLinks X => RequireLinks<ButtonLinks>("X_BUTTON");
        }
    }
}
