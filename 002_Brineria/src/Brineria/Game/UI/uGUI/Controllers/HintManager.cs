/*
 * Shows, hides and positions hint popups for registered UI targets through one shared instance
 * reachable as Mono. RegisterHint stores a HintData per target and subscribes to that target's
 * dispatcher for the ShowHint and HideHint events. Unregister hides the hint and drops those
 * subscriptions. A show event marks the hint as open, waits options.waitTime, and reveals the hint
 * only if no hide arrived in the meantime. While a hint is open, every late update moves it over
 * the screen rect of its follow transform, and closes it once the target's game object is
 * inactive.
 */
using UnityEngine;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Data;
using BRARIMEX.Utility;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.Craft;
using Brineria.MVCS;
using Brineria.UI;
using Promises;
using System.Collections;

namespace Brineria.Game.UI.uGUI.Controllers
{
    public class HintManager
    {
        /// <summary>
        /// Event names the target's dispatcher must raise; RegisterHint ties its handlers to
        /// exactly these strings.
        /// </summary>
        public const string ShowHint = "ShowHint";
        public const string HideHint = "HideHint";

        static protected Brineria.Game.UI.uGUI.Elements.GameEntityHint gameEntityHint;
        static public Brineria.Game.UI.uGUI.Elements.GameEntityHint GameEntityHint
        {
            // Lazy cache: the registry is queried again on each access for as long as the cached
            // field is still null, and the first non-null result is kept; the other hint
            // properties work the same way.
            get { return gameEntityHint = gameEntityHint ?? uGUIRegistry.Get<Brineria.Game.UI.uGUI.Elements.GameEntityHint>(); }
        }

        static protected Brineria.Game.UI.uGUI.Elements.StringHint stringHint;
        static public Brineria.Game.UI.uGUI.Elements.StringHint StringHint
        {
            get { return stringHint = stringHint ?? uGUIRegistry.Get<Brineria.Game.UI.uGUI.Elements.StringHint>(); }
        }

        static protected Project.Game.UI.uGUI.Elements.PetContextHint petContextHint;
        static public Project.Game.UI.uGUI.Elements.PetContextHint PetContextHint
        {
            get { return petContextHint = petContextHint ?? uGUIRegistry.Get<Project.Game.UI.uGUI.Elements.PetContextHint>(); }
        }

        static protected Brineria.Game.UI.uGUI.Windows.Craft.CraftContextHint craftContextHint;
        static public Brineria.Game.UI.uGUI.Windows.Craft.CraftContextHint CraftContextHint
        {
            get { return craftContextHint = craftContextHint ?? uGUIRegistry.Get<Brineria.Game.UI.uGUI.Windows.Craft.CraftContextHint>(); }
        }

        /// <summary>
        /// Built when the class is first used, which is also when the constructor subscribes
        /// LateUpdateHandler to Runtime.Main.OnLateUpdate.
        /// </summary>
        static protected HintManager instance = new HintManager();
        static public HintManager Mono { get { return instance; } }

        /// <summary>
        /// hints holds one entry per target; openedHints holds hints that got a show event and have
        /// not been hidden, including those still waiting out waitTime.
        /// </summary>
        protected Dictionary<IHintable, HintData> hints = new Dictionary<IHintable, HintData>();
        protected BRARIMEX.Collections.DynamicArray<HintData> openedHints = new BRARIMEX.Collections.DynamicArray<HintData>();

        public HintManager()
        {
            Runtime.Main.OnLateUpdate += LateUpdateHandler;
        }

        /// <summary>
        /// A second call for a target that is already registered is ignored, so a new hint, data,
        /// options or follow are not applied; call UpdateOptions, or Unregister and register again.
        /// Missing options default to a fresh HintOptions, and a missing follow defaults to the
        /// target's own RectTransform. Both subscriptions go into hintData.dispose so Unregister
        /// can drop them together.
        /// </summary>
        public void RegisterHint(IHintable target, IHint hint, object data, HintOptions options = null, RectTransform follow = null)
        {
            HintData hintData;
            if (hints.TryGetValue(target, out hintData) == false)
            {
                if (options == null) options = new HintOptions();
                if (follow == null) follow = target.RectTransform;
                hintData = new HintData() { hint = hint, data = data, options = options, follow = follow, target = target };
                hints.Add(target, hintData);
                hintData.dispose.Add(target.Dispatcher.Tie<HintEvent>(ShowHint, (evt) => ShowHintHandler(evt).AsCancelable()));
                hintData.dispose.Add(target.Dispatcher.Tie<HintEvent>(HideHint, HideHintHandler));
            }
        }

        public void RegisterHint(IHintable target, IHint hint, object data, RectTransform follow)
        {
            RegisterHint(target, hint, data, null, follow);
        }

        /// <summary>
        /// The entry is removed first. An open or pending hint is then hidden, and finally the
        /// event subscriptions are disposed. Targets that are not registered are ignored.
        /// </summary>
        public void Unregister(IHintable target)
        {
            HintData hintData;
            if (hints.TryGetValue(target, out hintData))
            {
                hints.Remove(target);
                if (openedHints.Contains(hintData) == true) DoHideHint(hintData);
                hintData.dispose.Dispose();
            }
        }

        /// <summary>
        /// New options are read on the next position update, and the new wait time is read on the
        /// next show event.
        /// </summary>
        public void UpdateOptions(IHintable target, HintOptions options)
        {
            HintData hintData;
            if (hints.TryGetValue(target, out hintData))
            {
                hintData.options = options;
            }
        }

        /// <summary>
        /// Marks the hint as opened at once, then after waitTime seconds shows it only if it is
        /// still in openedHints. For example, with the default 0.25 s, a HideHint raised after 0.1
        /// s removes the data from the list and the hint never appears.
        /// </summary>
        protected IEnumerator ShowHintHandler(HintEvent evt)
        {
            var hintData = hints[evt.target];
            var hint = hintData.hint;
            // Guard keeps a single entry when show fires twice before a hide.
            if (openedHints.Contains(hintData) == false) openedHints.Add(hintData);
            yield return new WaitForSeconds(hintData.options.waitTime);
            if (openedHints.Contains(hintData) == true)
            {
                hint.SetVisible(true);
                hint.UpdateHint(hintData.data);
                // Positions the hint right away instead of waiting for the next late update.
                UpdateHintPosition(hintData);
            }
        }

        protected void HideHintHandler(HintEvent evt)
        {
            var hintData = hints[evt.target];
            DoHideHint(hintData);
        }

        protected void DoHideHint(HintData data)
        {
            // SetVisible(false) runs even for a hint that is not open; the list removal happens
            // only if the data is present.
            data.hint.SetVisible(false);
            if (openedHints.Contains(data) == true)
            {
                openedHints.Remove(data);
            }
        }

        /// <summary>
        /// Repositions every open hint each frame so that hints keep up with targets that move.
        /// </summary>
        protected void LateUpdateHandler()
        {
            if (openedHints.Count > 0)
            {
                foreach (var hintData in openedHints)
                {
                    UpdateHintPosition(hintData);
                }
            }
        }

        /// <summary>
        /// The target's active state is checked first, and an inactive target closes the hint. Only
        /// after that does a missing follow or canvas stop the update, leaving the hint where it
        /// is.
        /// </summary>
        protected void UpdateHintPosition(HintData data)
        {
            bool elemActive = UnityTools.GetActive(data.target.RectTransform.gameObject);
            if (elemActive == false)
            {
                DoHideHint(data);
                return;
            }
            var follow = data.follow;
            var hint = data.hint;
            var canvas = hint.Canvas;
            var options = data.options;
            if (follow == null) return;
            if (canvas == null) return;
            // The anchor point is taken inside the follow rect from the relative offsets. The
            // absolute offsets are then added while still in screen space, before conversion to
            // canvas space, so xOffset and yOffset are screen-space amounts.
            Rect rect = uGUITools.GetScreenRect(follow, true);
            Vector2 hintPosition = BRARIMEXMath.GetPoint(rect, options.xRelativeOffset, options.yRelativeOffset);
            hintPosition.x += options.xOffset;
            hintPosition.y += options.yOffset;
            hintPosition = uGUITools.ScreenToCanvasPosition(canvas, hintPosition);
            uGUITools.SetPosition(hint.RectTransform, hintPosition);
        }

    }

    /// <summary>
    /// Registration record for one target; dispose holds that target's ShowHint and HideHint
    /// subscriptions.
    /// </summary>
    public class HintData
    {
        public IHint hint;
        public object data;
        public HintOptions options;
        public RectTransform follow;
        public IHintable target;
        public System.Reactive.Disposables.CompositeDisposable dispose = new System.Reactive.Disposables.CompositeDisposable();
    }

    public class HintOptions
    {
        /// <summary>
        /// Отступ (по Х) от целевой позиции
        /// </summary>
        public float xOffset;
        /// <summary>
        /// Отступ (по У) от целевой позиции
        /// </summary>
        public float yOffset;
        /// <summary>
        /// Seconds between the show event and the hint becoming visible; it is passed to
        /// WaitForSeconds.
        /// </summary>
        public float waitTime = 0.25f;

        public GameObject overrideTarget;

        /// <summary>
        /// Relative position inside the follow rect, passed to BRARIMEXMath.GetPoint before the
        /// absolute offsets are added.
        /// </summary>
        public float xRelativeOffset = 0.5f;
        public float yRelativeOffset = 0.5f;
    }
}
