/*
 * Provides a runtime debug overlay drawn with Unity's immediate-mode GUI, listing registered
 * buttons grouped by category and registered IUIWindow panels inside a scrollable box. Buttons and
 * windows live in static lists shared by all instances, while the static Window property and Open,
 * Close and Switch act on one chosen instance through its displayGUI flag. Each update OnUpdate
 * sizes the rectangles from the screen, and each GUI pass OnCustomGUI initializes styles once,
 * fires hotkeys, handles opening and closing, then draws categories through GroupByCategory and
 * DisplayCategory. Nested Button types carry the callbacks, and DebugButtonCollection builds them
 * from delegates.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Utility;
using UnityEngine;

using Event = UnityEngine.Event;

namespace Brineria.Game.UI.Windows
{
    using Brineria.Automation;
    using Brineria.UI;

    public class DebugWindow : RuntimeComponent,
        IDisposable, IAutomationUnit, IAutomationBehavior
    {
        public static bool EnableCheats => false;

        /// <summary>
        /// True in every environment where GameEnv.Develop is false.
        /// </summary>
        public static bool LockContent => !GameEnv.Develop;

        public static DebugWindow Window
        {
            get => window;
            set => window = value;
        }

        /// <summary>
        /// Automation treats this unit and its behavior as available only while the window is
        /// shown.
        /// </summary>
        bool IAutomationUnit.IsAvailable => displayGUI;

        bool IAutomationBehavior.IsAvailable => displayGUI;

        IAutomationBehavior IAutomationUnit.Behavior => this;

        /// <summary>
        /// Backing field for Window; the constructor does not set it, so Open, Close and Switch do
        /// nothing until an instance is assigned.
        /// </summary>
        protected static DebugWindow window = null;

        public static void Open()
        {
            if (window != null)
                window.displayGUI = true;
        }

        public static void Close()
        {
            if (window != null)
                window.displayGUI = false;
        }

        /// <summary>
        /// Flips visibility; like Open and Close it has no effect when no window is assigned.
        /// </summary>
        public static void Switch()
        {
            if (window != null)
                window.displayGUI = !window.displayGUI;
        }

        #region Buttons

        /// <summary>
        /// Orders buttons by their nullable index, with unindexed buttons first; see
        /// ButtonComparer.
        /// </summary>
        protected static IComparer<Button> buttonComparer =
            new ButtonComparer();

        /// <summary>
        /// Shared by every instance; both the display and the hotkey scan walk this list in its
        /// stored order.
        /// </summary>
        protected static List<Button> buttons =
            new List<Button>();

        /// <summary>
        /// Reused by DisplayButton for every button so drawing allocates no new GUIContent; its
        /// fields are overwritten on each call.
        /// </summary>
        protected static GUIContent contetBuffer =
            new GUIContent();

        /// <summary>
        /// Adds the button.
        /// </summary>
        /// <returns>The button.</returns>
        /// <param name="button">Button.</param>
        public static Button AddButton(Button button)
        {
            buttons.Add(button);
            Sort();
            // Returns the same instance so callers can keep it for RemoveButton(Button) later.
            return button;
        }

        /// <summary>
        /// Adds the button.
        /// </summary>
        /// <returns>The button.</returns>
        /// <param name="name">Name.</param>
        /// <param name="onClick">On click.</param>
        public static Button AddButton(string name, Action<Button> onClick = null)
        {
            // Wraps the name and optional callback into a plain Button; with no callback, clicking
            // logs an error instead of throwing.
            return AddButton(new Button()
            {
                Name = name,
                onClick = onClick
            });
        }

        /// <summary>
        /// Removes the button.
        /// </summary>
        /// <returns><c>true</c>, if button was removed, <c>false</c> otherwise.</returns>
        /// <param name="button">Button.</param>
        public static bool RemoveButton(Button button)
        {
            // Removes only the first matching entry; as Button defines no Equals of its own, the
            // match is by reference.
            return buttons.Remove(button);
        }

        /// <summary>
        /// Removes the button.
        /// </summary>
        /// <returns>The number of removed buttons.</returns>
        /// <param name="buttonName">Button name.</param>
        public static int RemoveButton(string buttonName)
        {
            // Removes every button with this exact name, so duplicates all go; returns 0 when none
            // match.
            return buttons.RemoveAll(x => x.Name == buttonName);
        }

        #endregion

        #region Windows

        /// <summary>
        /// Panels drawn after the button categories, in the order they were added.
        /// </summary>
        protected static List<IUIWindow> windows =
            new List<IUIWindow>();

        public static void AddWindow(IUIWindow uiWindow)
        {
            windows.Add(uiWindow);
        }

        #endregion

        /// <summary>
        /// One overlay canvas shared by all instances, created lazily in InitGUI.
        /// </summary>
        protected static Canvas canvas;

        /// <summary>
        /// Top-left hot zone where an invisible button opens the window; recomputed in OnUpdate.
        /// </summary>
        public Rect openRect;
        public Rect windowRect;

        protected bool hasInit = false;
        /// <summary>
        /// Full-screen rectangle, used to flip mouse y into GUI coordinates.
        /// </summary>
        protected Rect screen;
        /// <summary>
        /// windowRect widened by the scrollbar thumb width; the box is drawn and click-tested
        /// against this.
        /// </summary>
        protected Rect windowArea;
        protected bool displayGUI = false;

        /// <summary>
        /// Zero until InitGUI scales them by display density on the first GUI pass.
        /// </summary>
        protected float btnMinWidth = 0F;
        protected float btnMinHeight = 0F;
        protected float btnThumbMinWidth = 0F;

        protected GUIStyle emptyStyle;
        protected GUIStyle headerStyle;
        protected GUIStyle verticalScrollbarStyle;
        protected GUIStyle buttonStyle;

        protected Vector2 windowScroll = Vector2.zero;
        /// <summary>
        /// Category name to expanded state; a category with no entry counts as collapsed.
        /// </summary>
        protected Dictionary<string, bool> foldouts =
            new Dictionary<string, bool>();

        public DebugWindow()
        {
            // Registers with the runtime and with the automation system, passing int.MinValue to
            // the latter; Dispose undoes only the automation registration.
            Runtime.Aux.SubmitComponent(this);

            AutomationSystem.SubmitUnit(this, int.MinValue);
        }

        protected static void Sort()
        {
        }

        #region Callbacks

        public void OnCustomGUI()
        {
            // Styles read GUI.skin, which Unity allows only inside a GUI callback, so setup waits
            // for the first pass.
            if (!hasInit)
                InitGUI();

            var e = Event.current;

            var modifiers = e.modifiers;
            // Strips flags Unity adds for function and arrow keys, keypad keys and caps lock, so a
            // button bound to Control still matches Ctrl+F5 or a press with caps lock on.
            modifiers &= ~EventModifiers.FunctionKey;
            modifiers &= ~EventModifiers.Numeric;
            modifiers &= ~EventModifiers.CapsLock;

            switch (e.type)
            {
                case EventType.KeyDown:
                    // Hotkeys run before the visibility check, so they fire while the window is
                    // closed, and every button bound to the same key and modifiers is clicked.
                    foreach (var b in buttons)
                    {
                        if (b.HotKey == KeyCode.None)
                            continue;
                        if (b.HotKey != e.keyCode)
                            continue;
                        // Exact comparison: Ctrl+Shift does not trigger a button bound to Ctrl
                        // alone.
                        if (modifiers != b.Modifier)
                            continue;

                        b.Click();
                    }
                    break;
            }

            if (!displayGUI)
            {
                // While hidden, an invisible button over openRect opens the window when clicked.
                displayGUI = GUI.Button(openRect, String.Empty, emptyStyle);
            }

            // Passes the current state to the overlay canvas on every pass, so it follows opening
            // and closing.
            canvas.TrySetActive(displayGUI);

            if (!displayGUI)
                return;

            var mousePos = DeviceInput.mousePosition;

            // A mouse press outside windowArea closes the window; y is flipped against screen
            // height because GUI rectangles count y from the top. Example: on a 1080-high screen a
            // press at y 1000 tests GUI y 80, above windowArea's top of 108, so the window closes.
            if (DeviceInput.GetMouseButtonDown(0))
            {
                if (displayGUI)
                {
                    displayGUI = windowArea.Contains
                    (
                        new Vector2(mousePos.x, screen.height - mousePos.y)
                    );
                }
            }

            GUILayout.BeginArea(windowArea, GUI.skin.box);

            var minWidth = GUI.skin.verticalScrollbarThumb.fixedWidth;
            // The skin is shared by all immediate-mode GUI, so the thumb width is overridden only
            // while the scroll view begins and restored right after.
            GUI.skin.verticalScrollbarThumb.fixedWidth = btnThumbMinWidth;

            windowScroll = GUILayout.BeginScrollView
            (
                windowScroll,
                GUI.skin.horizontalScrollbar,
                verticalScrollbarStyle,

                GUILayout.ExpandWidth(true),
                GUILayout.MaxWidth(windowArea.width - 10F)
            );

            GUI.skin.verticalScrollbarThumb.fixedWidth = minWidth;

            var version = GameInfo.Version;

            GUILayout.Label($"MN - {GameEnv.DeployEnv}", headerStyle);
            GUILayout.Label($"version: {version.GetVersionName(true)}", headerStyle);

            if (version.branch != null)
                GUILayout.Label($"branch: {version}", headerStyle);

            // Regrouped on every GUI pass, so added or removed buttons show up at once.
            var categories = GroupByCategory(buttons);

            foreach (var kvp in categories)
            {
                DisplayCategory(kvp.Key, kvp.Value);
            }

            foreach (var uiWindow in windows)
            {
                DisplayWindow(uiWindow);
            }

            // Closes in reverse order of BeginArea and BeginScrollView; Unity requires these pairs
            // to balance.
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }

        public void OnUpdate()
        {
            // Recomputed every update so the layout follows resolution changes. Example at
            // 1920x1080: openRect is 96x54 at the corner, windowRect starts at (384, 108) and
            // measures 1152x810.
            var screenW = Screen.width;
            var screenH = Screen.height;

            screen = new Rect
            (
                0F,
                0F,
                screenW,
                screenH
            );

            openRect = new Rect
            (
                0.0F,
                0.0F,
                0.05F * screenW,
                0.05F * screenH
            );

            windowRect = new Rect
            (
                0.2F * screenW,
                0.1F * screenH,
                0.6F * screenW,
                0.75F * screenH
            );

            windowArea = windowRect;
            // Adds room for the scrollbar; before InitGUI runs btnThumbMinWidth is 0, so the area
            // equals windowRect.
            windowArea.width += btnThumbMinWidth;
        }

        #endregion

        #region Display

        protected void InitGUI()
        {
            emptyStyle = new GUIStyle(GUIStyle.none);
            headerStyle = new GUIStyle(GUI.skin.label);
            buttonStyle = new GUIStyle(GUI.skin.button);

            float density = BRARIMEX.UI.UIScale.Density;
            bool isMobile = BRARIMEX.UI.DeviceDisplay.Mono.Specification.IsMobile;

            // Example with density 2: buttons at least 200 by 60 and a 50-wide scrollbar.
            btnMinWidth = 100 * density;
            btnMinHeight = 30 * density;
            btnThumbMinWidth = 25 * density;

            headerStyle.fontStyle = FontStyle.Bold;
            headerStyle.alignment = TextAnchor.MiddleLeft;

            // Scales by density and by 1.5 more on mobile, then truncates; a base size of 13 at
            // density 1.5 on mobile gives 29.25, stored as 29.
            buttonStyle.fontSize = (int)(buttonStyle.fontSize * density * (isMobile? 1.5F : 1F));

            verticalScrollbarStyle = new GUIStyle(GUI.skin.verticalScrollbar);
            verticalScrollbarStyle.fixedWidth = btnThumbMinWidth;
            verticalScrollbarStyle.stretchWidth = true;

            // Changes the shared skin for all later GUI, not only this window.
            GUI.skin.verticalScrollbarThumb.stretchWidth = true;

            // Static, so only the first initialized instance builds it; DontDestroyOnLoad keeps it
            // across scene loads.
            if (canvas == null)
            {
                var go = new GameObject
                (
                    "Canvas-Cheats",
                    typeof(RectTransform)
                );

                UnityEngine.Object.DontDestroyOnLoad(go);

                canvas = go.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.sortingOrder = 1000;
                go.AddComponent<UnityEngine.UI.GraphicRaycaster>();

                // A clear Image filling the overlay canvas, with the raycaster and sorting order
                // 1000, receives UI pointer raycasts while active ahead of lower-sorted canvases.
                var img = go.AddComponent<UnityEngine.UI.Image>();
                img.color = Color.clear;
            }

            hasInit = true;
        }

        protected static Vector2 GetMaxSize
        (
            GUIStyle style,
            IEnumerable<GUIContent> contents
        )
        {
            // Takes width and height maxima separately, so the result may pair one content's width
            // with another's height; with no contents it stays zero.
            var maxSize = Vector2.zero;

            foreach (var content in contents)
            {
                var size = style.CalcSize(content);

                // Index 0 is x and index 1 is y.
                for (int i = 0; i < 2; ++i)
                    maxSize[i] = Math.Max(size[i], maxSize[i]);
            }

            return maxSize;
        }

        protected static IEnumerable<GUIContent>
            GetContents(IEnumerable<Button> buttons)
            {
                // Lazy: contents are produced only as GetMaxSize enumerates them.
                foreach (var b in buttons)
                    yield return b.Content;
            }

        protected static void DisplayButton
        (
            Button button,
            GUIStyle style,
            params GUILayoutOption[] options
        )
        {
            contetBuffer.text = button.Text;
            contetBuffer.tooltip = button.Tooltip;
            contetBuffer.image = button.Content.image;

            // Buttons without text are labeled with their Name.
            if (string.IsNullOrEmpty(contetBuffer.text))
                contetBuffer.text = button.Name;

            if
            (
                GUILayout.Button
                (
                    contetBuffer,
                    style,
                    options
                )
            )
            {
                // Consumes the event so no later control handles the same click.
                Event.current.Use();
                button.Click();
            }
        }

        protected void DisplayCategory
        (
            string category,
            IList<Button> elements
        )
        {
            // A missing key yields false, so new categories start collapsed.
            foldouts.TryGetValue(category, out var isEnabled);

            GUILayout.BeginVertical(GUI.skin.box);

            if
            (
                GUILayout.Button
                (
                    $"{(isEnabled ? "-" : "+")} {category}",
                    headerStyle,
                    GUILayout.MinHeight(btnMinHeight)
                )
            )
            {
                // Flips and stores the state, and updates the local so the body draws in the same
                // pass.
                Event.current.Use();

                bool active = !isEnabled;

                foldouts[category] = active;
                isEnabled = active;
            }

            // The finally keeps EndVertical paired with BeginVertical even on the early return for
            // a collapsed category.
            try
            {
                if (!isEnabled)
                    return;

                var btnSize = GetMaxSize(buttonStyle, GetContents(elements));
                btnSize.x = Mathf.Max(btnSize.x, btnMinWidth);
                btnSize.y = Mathf.Max(btnSize.y, btnMinHeight);

                // Example: windowRect width 1152 and btnSize.x 100 give floor(1092 / 100) = 10 per
                // line, and 25 buttons then need ceil(2.5) = 3 lines. At least one per line even
                // when a button is wider than the space.
                int itemsPerLine = Mathf.Max(Mathf.FloorToInt((windowRect.width - 60) / btnSize.x), 1);
                int lines = Mathf.CeilToInt((float)elements.Count / itemsPerLine);

                // Widens buttons to share the line evenly: 1092 / 10 = 109.2 in that example.
                btnSize.x = Mathf.Max(btnSize.x, (windowRect.width - 60) / itemsPerLine);

                var width = GUILayout.Width(btnSize.x);
                var height = GUILayout.Height(btnSize.y);

                for (int line = 0, count = 0; line < lines; line++)
                {
                    GUILayout.BeginHorizontal();
                    // count runs across lines, so the last line holds only the leftover buttons.
                    for (int i = 0; i < itemsPerLine && count < elements.Count; i++, count++)
                    {
                        DisplayButton(elements[count], buttonStyle, width, height);
                    }
                    GUILayout.EndHorizontal();
                }
            }
            finally
            {
                GUILayout.EndVertical();
            }
        }

        protected void DisplayWindow(IUIWindow uiWindow)
        {
            GUILayout.BeginVertical(GUI.skin.box);

            if
            (
                GUILayout.Button
                (
                    $"{(uiWindow.Visible ? "-" : "+")} {uiWindow.Name}",
                    headerStyle,
                    GUILayout.MinHeight(btnMinHeight)
                )
            )
            {
                Event.current.Use();

                // Visibility lives on the window object itself, not in foldouts.
                uiWindow.Visible = !uiWindow.Visible;
            }

            try
            {
                // Repaint runs only for visible windows; the finally closes the box either way.
                if (!uiWindow.Visible)
                    return;

                uiWindow.Repaint(false);
            }
            finally
            {
                GUILayout.EndVertical();
            }
        }

        protected static IDictionary<string, IList<Button>> GroupByCategory
        (
            IEnumerable<Button> buttons
        )
        {
            var categorized = new Dictionary<string, IList<Button>>();

            foreach (var b in buttons)
            {
                // Null or empty categories fall under Uncategorized; within a category buttons
                // keep the list's order.
                var category = !String.IsNullOrEmpty(b.Category) ?
                    b.Category :
                    "Uncategorized";


                if (categorized.TryGetValue(category, out var collection))
                {
                    collection.Add(b);
                }
                else
                {
                    // The first button of a category creates its list.
                    collection = categorized[category] = new List<Button>
                    {
                        b
                    };
                }
            }

            return categorized;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The base class disposes first; automation removal happens only when disposing is
            // true.
            if (disposing)
                AutomationSystem.RemoveUnit(this);
        }

        /// <summary>
        /// Always reports success, whatever the actor.
        /// </summary>
        public IUnitAction Resolve(IAutomationActor actor)
            => UnitAction.Success;

        #region Nested

        /// <summary>
        /// One entry of the window: name, content, optional hotkey with modifiers, category, sort
        /// index and callbacks.
        /// </summary>
        public class Button
        {
            [SerializeField]
            protected string name;

            [SerializeField]
            protected GUIContent content;

            [SerializeField]
            protected KeyCode hotKey = KeyCode.None;

            [SerializeField]
            protected EventModifiers modifier = EventModifiers.None;

            [SerializeField]
            protected bool alwaysShow = false;

            /// <summary>
            /// Sort key for ButtonComparer; null sorts ahead of any number.
            /// </summary>
            public int ? index = null;

            /// <summary>
            /// onClick runs from Click and onRepaint from Repaint; both receive the button itself.
            /// </summary>
            public Action<Button> onClick, onRepaint;

            public Button()
            {
                // Content always exists, so Text and Tooltip can be read or set right away.
                content = new GUIContent();
            }

            public string Name
            {
                get => name;
                set => name = value;
            }

            public string Category { get; set; }

            /// <summary>
            /// Writes through to content, the same object Content returns.
            /// </summary>
            public string Text
            {
                get => content.text;
                set => content.text = value;
            }

            public string Tooltip
            {
                get => content.tooltip;
                set => content.tooltip = value;
            }

            public bool AlwaysShow
            {
                get => alwaysShow;
                set => alwaysShow = value;
            }

            public GUIContent Content => content;

            public object Context { get; set; }

            public KeyCode HotKey
            {
                get => hotKey;
                set => hotKey = value;
            }

            public EventModifiers Modifier
            {
                get => modifier;
                set => modifier = value;
            }

            /// <summary>
            /// Returns false and logs an error when no onClick is set; an exception from the
            /// callback is logged and also yields false, so one failing button does not break the
            /// loop that clicked it.
            /// </summary>
            public virtual bool Click()
            {
                if (onClick == null)
                {
                    Debug.LogError(String.Format("Menu: Button is not implemented: {0}", Name));

                    return false;
                }

                try
                {
                    onClick.Invoke(this);

                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);

                    return false;
                }
            }

            /// <summary>
            /// false means no repaint callback ran or it threw; Toggle relies on this.
            /// </summary>
            public virtual bool Repaint()
            {
                if (onRepaint == null)
                    return false;

                try
                {
                    onRepaint.Invoke(this);

                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);

                    return false;
                }
            }
        }

        public class Slider : Button
        {
            /// <summary>
            /// Plain range bounds; Slider adds no behavior to Button.
            /// </summary>
            public float minValue;
            public float maxValue;
        }

        public class Toggle : Button
        {
            protected bool active;

            public bool Active
            {
                get => active;
                set => active = value;
            }

            public override bool Click()
            {
                // State flips before the callback and even without one, so the toggle changes
                // while Click still returns false.
                active = !active;

                if (onClick == null)
                    return false;

                try
                {
                    onClick.Invoke(this);

                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);

                    return false;
                }
            }

            public override bool Repaint()
            {
                // Falls back to a label such as "Fog [ON]" when no repaint callback ran or it
                // failed; always reports true.
                if (!base.Repaint())
                    Text = $"{Name} [{(Active? "ON" : "OFF")}]";

                return true;
            }
        }

        /// <summary>
        /// Collects buttons built from delegates of several shapes.
        /// </summary>
        public class DebugButtonCollection : BRARIMEX.Collections.DynamicArray<Button>
        {
            public DebugButtonCollection()
                : base()
            {
            }

            public DebugButtonCollection(int capacity)
                : base(capacity)
            {
            }

            public DebugButtonCollection(IEnumerable<Button> collection)
                : base(collection)
            {
            }

            public void Add(string name, Action<Button> action)
            {
                Add(new Button
                {
                    Name = name,
                    onClick = action
                });
            }

            public void Add
            (
                string name,
                Action action
            )
            {
                // Adapts a parameterless action by ignoring the button argument.
                Add(new Button
                {
                    Name = name,
                    onClick = x => action()
                });
            }

            public void Add<T>
            (
                string name,
                Action<T> action
            )
            where T: Button, new()
            {
                // Click passes the button itself, which was created as T, so the as cast yields
                // that T.
                Add(new T
                {
                    Name = name,
                    onClick = x => action(x as T)
                });
            }

            public void Add<T>
            (
                string name,
                Action<T> onClick,
                Action<T> onRepaint
            )
            where T : Button, new()
            {
                // Both callbacks are wrapped the same way; onRepaint is reached through Repaint.
                Add(new T
                {
                    Name = name,
                    onClick = x => onClick(x as T),
                    onRepaint = x => onRepaint(x as T)
                });
            }
        }

        private class ButtonComparer : IComparer<DebugWindow.Button>
        {
            public int Compare
            (
                DebugWindow.Button x,
                DebugWindow.Button y
            )
            {
                // Unindexed buttons order before indexed ones and equal to each other, and indexed
                // ones by value. Example: indexes null, 3, 1 sort as null, 1, 3.
                var xIndex = x.index;

                if (!xIndex.HasValue)
                    return y.index.HasValue? -1 : 0;

                var yIndex = y.index;

                if (!yIndex.HasValue)
                    return x.index.HasValue ? 1 : 0;

                return x.index.Value.CompareTo(y.index.Value);
            }
        }

        #endregion
    }
}
