/*
 * Debug-window panels nested in DebugWindowContent: two button types that rebuild their label text
 * on repaint, and GUIWindowBase windows for professional XP and levels, locale, camera and quality
 * settings, system information and the screen. Each window prepares layout options in InitGUI and
 * then redraws immediate-mode GUI in DisplayGUI on every GUI pass. Edits are written straight into
 * live game objects and Unity settings during that pass. Per-window state that must survive
 * between passes, such as change flags, selected indices and toggle states, lives in instance
 * fields. The layout options in ProfLevelupWindow and LanguageControlWindow are static, so every
 * instance shares whatever the most recent InitGUI computed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BRARIMEX.Utility;
using BRARIMEX;
using BRARIMEX.UI;
using BRARIMEX.ServiceLocation;
using Brineria;
using Brineria.MVCS;
using Brineria.Game.UI.Windows;
using Brineria.Game;
using Project.Game.Services;
using HighlightingSystem;

public partial class DebugWindowContent : MonoBehaviour
{
    public partial class ResourceButton : DebugWindow.Button
    {
        /// <summary>
        /// Returns true without touching Text when the base repaint reports true. Otherwise it
        /// rebuilds Text from Name and value and also returns true.
        /// </summary>
        public override bool Repaint()
        {
            if (base.Repaint())
            {
                return true;
            }

            // Zero and positive values get an explicit plus, negatives keep their own minus, and
            // N0 adds group separators: a value of 1500 gives "+1,500" in an English culture, and
            // -20 gives "-20".
            Text = string.Format("{0} {1}{2}", Name, value >= 0 ? "+" : string.Empty, value.ToString("N0"));
            return true;
        }
    }

    /// <summary>
    /// Serializable lets Unity serialize the public seconds field along with the button.
    /// </summary>
    [System.Serializable]
    public class TimeButton : DebugWindow.Button
    {
        /// <summary>
        /// Duration in seconds that Repaint turns into the hh:mm:ss label.
        /// </summary>
        public int seconds;

        public TimeButton()
            : base()
        {
            // Do nothing !
        }

        /// <summary>
        /// Same early return as the base class; otherwise the label is rebuilt from seconds on
        /// every repaint.
        /// </summary>
        public override bool Repaint()
        {
            if (base.Repaint())
            {
                return true;
            }

            TimeSpan timespan = TimeSpan.FromSeconds(this.seconds);

            // TotalHours is used instead of Hours so durations longer than a day keep counting up:
            // 90061 seconds shows as 25:01:01, not 01:01:01.
            Text = string.Format("{0:00}:{1:00}:{2:00}", (int)timespan.TotalHours, timespan.Minutes, timespan.Seconds);
            return true;
        }
    }

    /// <summary>
    /// Window for granting XP to all of the active player's professionals at once, or for
    /// inspecting and levelling one professional chosen by id.
    /// </summary>
    protected class ProfLevelupWindow : GUIWindowBase
    {
        /// <summary>
        /// Static options, so all instances share them. They are set in InitGUI and also read by
        /// Fallback and the static Label and TextLine helpers.
        /// </summary>
        protected static GUILayoutOption maxLabelWidth;
        protected static GUILayoutOption fieldHeight;

        /// <summary>
        /// Parsed from the id text field; 0 means nothing is selected and only the fallback row is
        /// drawn.
        /// </summary>
        protected int profId;
        protected ItemEntity profItem;
        protected PlayerProf playerProf;
        /// <summary>
        /// level and xpOffset are snapshots taken when the selection is resolved. The buttons act
        /// on these snapshots, so after each press changed is set to force a fresh read on the next
        /// pass.
        /// </summary>
        protected int level;
        protected int xpOffset;
        protected string profName;

        /// <summary>
        /// Set when the id text is edited or a button changes the selected professional. It makes
        /// the next pass look the professional up again and refresh the snapshots.
        /// </summary>
        public bool changed = false;

        #region Constructor

        public ProfLevelupWindow()
        {
            Name = "Prof XP control";
        }

        #endregion

        #region GUIWindowBase

        /// <summary>
        /// With scalar 1 the sizes depend only on density: at UIScale.Density 2 the field height is
        /// 60 and the label width is capped at 300.
        /// </summary>
        protected override void InitGUI()
        {
            base.InitGUI();

            float scalar = 1;

            fieldHeight = GUILayout.Height((30 * UIScale.Density) * scalar);
            maxLabelWidth = GUILayout.MaxWidth(150 * UIScale.Density * scalar);
        }

        protected override void DisplayGUI()
        {
            Player player = GameService.ActivePlayer;

            GUILayout.BeginHorizontal();
            // Draws one button for each amount (XP +1, +10 and +100). Inside this loop the name
            // level means the loop variable, not the level field.
            int[] levels = new int[3] { 1, 10, 100 };
            foreach (int level in levels)
            {
                if (GUILayout.Button("XP +" + level))
                {
                    foreach (PlayerProf prof in player.Staff.LazyProfs)
                    {
                        prof.Proficiency.GiveXP(level);
                    }
                }
            }
            // Grants the gap between GetNextLevelOffsetXP and OffsetXP to each professional: with
            // 500 and 320 it gives 180.
            if (GUILayout.Button("Level +1"))
            {
                foreach (PlayerProf prof in player.Staff.LazyProfs)
                {
                    prof.Proficiency.GiveXP(prof.Proficiency.GetNextLevelOffsetXP() - prof.Proficiency.OffsetXP);
                }
            }
            // Grants one XP less than the gap, so with 500 and 320 it gives 179.
            if (GUILayout.Button("+1 lvl -1 xp"))
            {
                foreach (PlayerProf prof in player.Staff.LazyProfs)
                {
                    prof.Proficiency.GiveXP(prof.Proficiency.GetNextLevelOffsetXP() - prof.Proficiency.OffsetXP - 1);
                }
            }
            GUILayout.EndHorizontal();


            GUILayout.BeginHorizontal();
            GUILayout.Label("Prof id:", maxLabelWidth);
            // An id of 0 or below is shown as an empty field rather than "0".
            string tempProfId = profId > 0 ? profId.ToString("D") : string.Empty;

            string newProfId = GUILayout.TextField(tempProfId);

            // Uses OR so that a refresh requested by a button on the previous pass is not cleared
            // by an unchanged text field.
            changed |= newProfId != tempProfId;

            // Empty or non-numeric text resets the id to 0, which sends this pass to the fallback
            // branch.
            if (!int.TryParse(newProfId, out profId))
            {
                profId = 0;
            }

            GUILayout.EndHorizontal();


            if (profId > 0)
            {
                // The flag is cleared before the lookups. If a lookup fails, no retry happens
                // until the text or a button sets the flag again.
                if (changed)
                {
                    changed = false;

                    if (player == null)
                    {
                        Fallback();
                        return;
                    }

                    profItem = GameData.GetProfessionalById(profId);
                    if (profItem == null)
                    {
                        Fallback();
                        return;
                    }

                    playerProf = player.Staff.GetProf(profId);
                    if (playerProf == null)
                    {
                        Fallback();
                        return;
                    }

                    // The label text comes from the localized name of the professional's item, and
                    // level and xpOffset are read from its proficiency.
                    name = TextService.GetText(profItem.Name);
                    level = playerProf.Proficiency.Level;
                    // Remaining XP to the next level, computed the same way as the bulk "Level +1"
                    // button.
                    xpOffset = playerProf.Proficiency.GetNextLevelOffsetXP() - playerProf.Proficiency.OffsetXP;
                }

                // Catches the passes after a failed lookup, when changed is already false but the
                // cached objects are null.
                if (profItem == null || playerProf == null)
                {
                    Fallback();
                    return;
                }

                GUILayout.BeginHorizontal();
                GUILayout.Label(name, maxLabelWidth);
                GUILayout.Label("level: " + level, maxLabelWidth);
                GUILayout.Label("XP till next level: " + xpOffset, maxLabelWidth);
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Set new level XP"))
                {
                    // Gives the snapshot gap, which should bring the professional exactly to the
                    // next level threshold.
                    playerProf.Proficiency.GiveXP(xpOffset);
                    changed = true;
                }
                if (GUILayout.Button("Level++"))
                {
                    // Uses the snapshot level, so pressing twice in one pass still sets the same
                    // target level.
                    playerProf.Proficiency.SetLevel(level + 1);
                    changed = true;
                }
                if (GUILayout.Button("Level--"))
                {
                    playerProf.Proficiency.SetLevel(level - 1);
                    changed = true;
                }
                GUILayout.EndHorizontal();
            }
            else
            {
                Fallback();
            }
        }

        /// <summary>
        /// Replaces the professional details with a single message row whenever there is no usable
        /// selection.
        /// </summary>
        protected void Fallback()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("No Player prof with specified ID", maxLabelWidth);
            GUILayout.EndHorizontal();
        }

        #endregion

        #region Methods

        /// <summary>
        /// A convenience method to generate labels for this inspector's windows at the same width.
        /// </summary>
        public static void Label(string label)
        {
            GUILayout.BeginHorizontal();

            GUILayout.Label(label, maxLabelWidth);

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws a label and an editable text field on one row, using the same shared width option
        /// as Label.
        /// </summary>
        public static void TextLine(string label, string value)
        {
            GUILayout.BeginHorizontal();

            GUILayout.Label(label, maxLabelWidth);

            string input = GUILayout.TextField(value);

            GUILayout.EndHorizontal();
        }

        #endregion
    }

    /// <summary>
    /// Controls the current locale of the game. This allows users to toggle the locale and ensure
    /// that test content is properly localized in the final build.
    /// </summary>
    protected class LanguageControlWindow : GUIWindowBase
    {
        #region Fields

        /// <summary>
        /// Static layout options shared by every instance and set in InitGUI.
        /// </summary>
        protected static GUILayoutOption maxLabelWidth;
        protected static GUILayoutOption fieldHeight;

        /// <summary>
        /// Index into LanguageService.LOCALES of the highlighted locale in the selection grid.
        /// </summary>
        protected int selectedIndex = 0;

        protected LanguageService language;

        #endregion

        #region Constructor

        public LanguageControlWindow()
        {
            Name = "Language control";
        }

        #endregion

        #region GUIWindowBase

        protected override void InitGUI()
        {
            base.InitGUI();

            float scalar = 1;

            fieldHeight = GUILayout.Height((30 * UIScale.Density) * scalar);
            maxLabelWidth = GUILayout.MaxWidth(150 * UIScale.Density * scalar);

            // The service must be resolved here because DisplayGUI reads language.Locale on every
            // pass.
            language = Brineria.MVCS.Context.Game.Get<LanguageService>();

            // Starts the grid on the current locale, so the comparison in DisplayGUI does not
            // trigger a switch on the first pass.
            selectedIndex = Array.IndexOf(LanguageService.LOCALES, language.Locale);
        }

        protected override void DisplayGUI()
        {
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();

            // Three columns; returns the index of the clicked cell, or the previous index if
            // nothing was clicked.
            selectedIndex = GUILayout.SelectionGrid(selectedIndex, LanguageService.LOCALES, 3);
            GUILayout.EndHorizontal();

            string selectedLocale = LanguageService.LOCALES[selectedIndex];

            // A grid click that picks a different locale leads to SwitchLocale in the same pass.
            if (selectedLocale != language.Locale)
            {
                SwitchLocale(selectedLocale);
            }

            // The key-only flag is stored as an int where 1 means on. The button shows the current
            // state, and clicking it flips between 0 and 1.
            bool wasKeyOnly = Language.OnlyKeys.GetValue() == 1;
            if (GUILayout.Button(string.Format("Enable key only mode: {0}", wasKeyOnly)))
            {
                Language.OnlyKeys.SetValue(wasKeyOnly ? 0 : 1);
                // Emits a language switch event carrying the unchanged locale, so listeners reload
                // their texts in the new key-only mode without changing the language.
                Brineria.MVCS.Context.Game.Emit(new Brineria.Game.Commands.SwitchLanguageEvent() { languageId = language.Locale });
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Stores the new locale on the service and then calls Application.Quit, which ends the
        /// running session. Application.Quit is ignored in the Unity editor.
        /// </summary>
        private void SwitchLocale(string selectedLocale)
        {
            Debug.Log("Switch language to " + selectedLocale);
            language.Locale = selectedLocale;
            Application.Quit();
        }

        #endregion
    }

    protected class CameraSettingsWindow : GUIWindowBase
    {
        #region Enums

        /// <summary>
        /// The integer values double as positions on the quality scrollbar, 0 through 3.
        /// </summary>
        protected enum CameraQuality
        {
            Off = 0,
            Poor = 1,
            Good = 2,
            Super = 3,
        }

        #endregion

        #region Fields

        protected GUILayoutOption maxLabelWidth;
        protected GUILayoutOption fieldHeight;
        protected GUISkin sliderSkin;

        /// <summary>
        /// Starts at Good, but ApplyQuality only runs once the slider is moved.
        /// </summary>
        protected CameraQuality quality = CameraQuality.Good;

        /// <summary>
        /// Index into DetailResolutions; the resolution at this index is shown and applied by the
        /// terrain slider.
        /// </summary>
        protected int detailResolutionIndex;


        /// <summary>
        /// Grass toggle state, starting off on mobile platforms and on elsewhere.
        /// </summary>
        protected bool grassEnabled = !Application.isMobilePlatform;

        protected bool shadowsEnabled = true;

        protected bool highlightEnabled = true;

        #endregion

        #region Constructor

        public CameraSettingsWindow()
        {
            Name = "Camera Settings";
        }

        #endregion

        #region GUIWindowBase

        /// <summary>
        /// Builds a skin whose scrollbar track and thumb have the same scaled height as fieldHeight
        /// (30 × density), with white label text.
        /// </summary>
        protected override void InitGUI()
        {
            base.InitGUI();

            float scalar = 1;

            fieldHeight = GUILayout.Height((30 * UIScale.Density) * scalar);
            maxLabelWidth = GUILayout.MaxWidth(150 * UIScale.Density * scalar);
            sliderSkin = new GUISkin();

            sliderSkin.horizontalScrollbar = new GUIStyle(GUI.skin.horizontalScrollbar);
            sliderSkin.horizontalScrollbar.fixedHeight = (30 * UIScale.Density) * scalar;
            sliderSkin.horizontalScrollbar.stretchHeight = true;
            sliderSkin.horizontalScrollbarThumb = new GUIStyle(GUI.skin.horizontalScrollbarThumb);
            sliderSkin.horizontalScrollbarThumb.fixedHeight = (30 * UIScale.Density) * scalar;
            sliderSkin.horizontalScrollbarThumb.stretchHeight = true;
            sliderSkin.label.normal.textColor = Color.white;
        }

        /// <summary>
        /// Draws nothing below the base content when there is no CameraControl.Mono.
        /// </summary>
        protected override void DisplayGUI()
        {
            base.DisplayGUI();

            CameraControl mono = CameraControl.Mono;
            if (mono == null)
            {
                return;
            }

            CameraControl.SensitivitySettings sensitivity = mono.sensitivity;
            // Move sensitivity
            GUILayout.BeginHorizontal();
            GUILayout.Label("Move Keys:", maxLabelWidth);

            int parseInt;
            // Text that is not an integer is ignored, so the field keeps showing the stored value
            // on the next pass.
            string moveSens = GUILayout.TextField(sensitivity.moveKeySens.ToString("D"));
            if (int.TryParse(moveSens, out parseInt))
            {
                sensitivity.moveKeySens = parseInt;
            }
            GUILayout.EndHorizontal();

            // Rotate Sensitivity
            GUILayout.BeginHorizontal();
            GUILayout.Label("Rotate Keys:", maxLabelWidth);

            string rotSens = GUILayout.TextField(sensitivity.rotateKeySens.ToString("D"));
            if (int.TryParse(rotSens, out parseInt))
            {
                sensitivity.rotateKeySens = parseInt;
            }

            GUILayout.EndHorizontal();

            GUILayout.Space(10);
            // Fov
            GUI.skin = sliderSkin;
            // Unity scrollbars run from left to right minus the thumb size: with size 1 and range
            // 10–180, the field of view can reach 179. This skin assignment also stays in effect
            // for the rest of the GUI pass.
            CameraControl.Mono.camera.fieldOfView = GUILayout.HorizontalScrollbar(CameraControl.Mono.camera.fieldOfView, 1f, 10f, 180f, fieldHeight);
            GUILayout.Label("Fov: " + CameraControl.Mono.camera.fieldOfView);

            GUILayout.Space(10);

            // Lod Bias
            GUI.skin = sliderSkin;
            // Thumb size 0.1 over 0.1–20, so the LOD bias can go up to 19.9.
            QualitySettings.lodBias = GUILayout.HorizontalScrollbar(QualitySettings.lodBias, 0.1f, 0.1f, 20f, fieldHeight);
            GUILayout.Label("LOD bias: " + QualitySettings.lodBias);

            GUILayout.Space(10);

            // Shadow distance
            GUI.skin = sliderSkin;
            // Range 0–20000 with thumb 0.1, so the shadow distance tops out at 19999.9.
            QualitySettings.shadowDistance = GUILayout.HorizontalScrollbar(QualitySettings.shadowDistance, 0.1f, 0f, 20000f, fieldHeight);
            GUILayout.Label("Shadow distance: " + QualitySettings.shadowDistance);

            GUILayout.Space(10);

            // Texture Quality
            GUI.skin = sliderSkin;
            // The cast truncates, so the 0–7.9 range yields texture limits 0–7: a drag to 3.7
            // stores 3. Each step above 0 halves the texture resolution.
            QualitySettings.masterTextureLimit = (int)GUILayout.HorizontalScrollbar(QualitySettings.masterTextureLimit, 0.1f, 0f, 8f, fieldHeight);
            GUILayout.Label("Texture Quality: " + QualitySettings.masterTextureLimit);

            GUILayout.Space(10);

            // Capture scale
            GUI.skin = sliderSkin;
            // CeilToInt rounds up, so the 1–9.9 range yields scales 1–10: 3.2 becomes 4.
            CaptureTools.DEFAULT_SCALE = Mathf.CeilToInt(GUILayout.HorizontalScrollbar(CaptureTools.DEFAULT_SCALE, 0.1f, 1f, 10f, fieldHeight));
            GUILayout.Label("Capture scale: " + CaptureTools.DEFAULT_SCALE);

            GUILayout.Space(10);

            GUI.skin = sliderSkin;
            // Same rounding over 1–7.9, giving antialiasing values 1 to 8.
            CaptureTools.DEFAULT_ANTIALIASING = Mathf.CeilToInt(GUILayout.HorizontalScrollbar(CaptureTools.DEFAULT_ANTIALIASING, 0.1f, 1f, 8, fieldHeight));
            GUILayout.Label("Capture antialiasing: " + CaptureTools.DEFAULT_ANTIALIASING);

            GUILayout.Space(10);

            // Camera quality
            GUI.skin = sliderSkin;
            // The range runs from 0 to the enum value count of 4 with thumb size 1, so truncation
            // gives 0–3. Any change applies the quality immediately.
            CameraQuality newQuality = (CameraQuality)GUILayout.HorizontalScrollbar((int)quality, 1f, 0f, Enum.GetValues(typeof(CameraQuality)).Length, fieldHeight);
            if (newQuality != quality)
            {
                quality = newQuality;
                ApplyQuality();
            }
            GUILayout.Label("Quality: " + quality);

            // Far clip plane
            float newDepth = GUILayout.HorizontalScrollbar(mono.camera.farClipPlane, 100, 1, 2000, fieldHeight);
            // Thumb size 100 over 1–2000, so the far clip plane ranges from 1 to 1900.
            mono.camera.farClipPlane = newDepth;

            GUILayout.Label("Far clipping plane: " + mono.camera.farClipPlane);

            // Grass
            Terrain terrain = Terrain.activeTerrain;
            // The grass and detail controls are drawn only when Unity reports an active terrain.
            if (terrain != null)
            {
                bool newGrassEnabled = GUILayout.Toggle(grassEnabled, "Grass enabled", fieldHeight);
                if (newGrassEnabled != grassEnabled)
                {
                    grassEnabled = newGrassEnabled;
                    // Enabled grass uses TerrainGrass.DetailDistance as the detail distance;
                    // disabled grass uses 0, so no detail objects are drawn.
                    terrain.detailObjectDistance = grassEnabled ? TerrainGrass.DetailDistance : 0f;
                    if (grassEnabled)
                    {
                        terrain.editorRenderFlags |= TerrainRenderFlags.Details;
                    }
                    else
                    {
                        terrain.editorRenderFlags ^= TerrainRenderFlags.Details;
                    }
                }

                // Labels the currently selected per-patch resolution before the slider that
                // changes it.
                GUILayout.Label("Terrian detail resolution per patch: " + DetailResolutions[detailResolutionIndex]);

                GUI.skin = sliderSkin;
                // Thumb size 1 over 0 to the array length, so the truncated result is always a
                // valid index.
                int newDetailResolutionIndex = (int)GUILayout.HorizontalScrollbar(this.detailResolutionIndex, 1f, 0f, DetailResolutions.Length, fieldHeight);
                if (newDetailResolutionIndex != this.detailResolutionIndex)
                {
                    TerrainData data = terrain.terrainData;

                    // Keeps the terrain's existing detail resolution as the first argument, so
                    // only the per-patch value changes.
                    int detailLayout = data.detailResolution;
                    detailResolutionIndex = newDetailResolutionIndex;
                    int newR = DetailResolutions[newDetailResolutionIndex];
                    Debug.Log(string.Format("Setting terrain detail resolution per patch to {0}, {1}", detailLayout, newR));
                    List<int[,]> detailLayers = new List<int[,]>();

                    // Every detail layer is copied out before the resize and written back
                    // afterwards, so painted detail survives SetDetailResolution. The overall
                    // resolution is unchanged, so the saved arrays still fit.
                    for (int d = 0; d < data.detailPrototypes.Length; ++d)
                    {
                        detailLayers.Add(data.GetDetailLayer(0, 0, data.detailWidth, data.detailHeight, d));
                    }

                    data.SetDetailResolution(detailLayout, newR);
                    for (int d = 0; d < detailLayers.Count; ++d)
                    {
                        data.SetDetailLayer(0, 0, d, detailLayers[d]);
                    }
                }
            }

            // Shadows
            bool newShadowsEnabled = GUILayout.Toggle(shadowsEnabled, "Shadows enabled", fieldHeight);
            // Switches the sun light's shadows between soft and none. ApplyQuality also sets the
            // same light's shadows, so whichever runs last wins.
            if (newShadowsEnabled != shadowsEnabled)
            {
                shadowsEnabled = newShadowsEnabled;
                Light light = SunComponent.Instance.lightSrc;
                light.shadows = shadowsEnabled ? LightShadows.Soft : LightShadows.None;
            }

            // Highlight
            if (Property.Set(ref highlightEnabled, GUILayout.Toggle(highlightEnabled, "Highlight", fieldHeight)))
            {
                UnityTools.TryEnable(UnityTools.TryGetComponent<HighlightingBase>(Camera.main), highlightEnabled);
            }
        }

        /// <summary>
        /// Maps each quality tier to three settings: terrain on or off, sun shadows, and a Unity
        /// quality level index. Off uses level 0 with the terrain disabled and no shadows; Poor
        /// uses level 7 without shadows; Good uses level 7 with soft shadows; Super uses level 5
        /// with soft shadows. Passing true also applies the expensive settings changes.
        /// </summary>
        protected void ApplyQuality()
        {
            Light light = SunComponent.Instance.lightSrc;
            Terrain terrain = GameObject.FindObjectOfType<Terrain>();
            switch (quality)
            {
                case CameraQuality.Off:
                    UnityTools.TryEnable(terrain, false);
                    light.shadows = LightShadows.None;
                    QualitySettings.SetQualityLevel(0, true);
                    break;

                case CameraQuality.Poor:
                    UnityTools.TryEnable(terrain, true);
                    light.shadows = LightShadows.None;
                    QualitySettings.SetQualityLevel(7, true);
                    break;

                case CameraQuality.Good:
                    UnityTools.TryEnable(terrain, true);
                    light.shadows = LightShadows.Soft;
                    QualitySettings.SetQualityLevel(7, true);
                    break;

                case CameraQuality.Super:
                    UnityTools.TryEnable(terrain, true);
                    light.shadows = LightShadows.Soft;
                    QualitySettings.SetQualityLevel(5, true);
                    break;
            }
        }

        #endregion
    }

    /// <summary>
    /// Read-only report of device, graphics, OS, memory, engine and display information.
    /// </summary>
    protected class SystemInfoWindow : GUIWindowBase
    {
        #region Fields

        protected GUILayoutOption maxLabelWidth;

        #endregion

        #region Constructor

        public SystemInfoWindow()
        {
            Name = "System Info";
        }

        #endregion

        #region GUIWindowBase

        protected override void InitGUI()
        {
            base.InitGUI();

            // The label width is a fixed 150, not scaled by UIScale.Density as in the other
            // windows.
            this.maxLabelWidth = GUILayout.MaxWidth(150);
        }

        protected override void DisplayGUI()
        {
            base.DisplayGUI();

            // Device Name
            GUILayout.BeginHorizontal();

            GUILayout.Label("Device Name:", maxLabelWidth);

            // The values are drawn as text fields, but the returned text is discarded, so any edit
            // reverts on the next pass.
            GUILayout.TextField(SystemInfo.deviceName);

            GUILayout.EndHorizontal();

            // Model
            GUILayout.BeginHorizontal();

            GUILayout.Label("Device Model:", maxLabelWidth);

            GUILayout.TextField(SystemInfo.deviceModel);

            GUILayout.EndHorizontal();

            // Type
            GUILayout.BeginHorizontal();

            GUILayout.Label("Device Type:", maxLabelWidth);

            GUILayout.TextField(SystemInfo.deviceType.ToString());

            GUILayout.EndHorizontal();

            // DPI
            GUILayout.BeginHorizontal();

            GUILayout.Label("DPI:", maxLabelWidth);

            GUILayout.TextField(Screen.dpi.ToString());

            GUILayout.EndHorizontal();

            // Graphics Card
            GUILayout.BeginHorizontal();

            GUILayout.Label("Graphics:", maxLabelWidth);

            GUILayout.TextField(SystemInfo.graphicsDeviceName);

            GUILayout.EndHorizontal();

            // Graphics Device Version
            GUILayout.BeginHorizontal();

            GUILayout.Label("Graphics Device Version:", maxLabelWidth);

            GUILayout.TextField(SystemInfo.graphicsDeviceVersion);

            GUILayout.EndHorizontal();

            // Operation System
            GUILayout.BeginHorizontal();

            GUILayout.Label("Operation System:", maxLabelWidth);

            GUILayout.TextField(SystemInfo.operatingSystem);

            GUILayout.EndHorizontal();

            // Processor Type
            GUILayout.BeginHorizontal();

            GUILayout.Label("Processor Type:", maxLabelWidth);

            GUILayout.TextField(SystemInfo.processorType);

            GUILayout.EndHorizontal();

            // RAM
            GUILayout.BeginHorizontal();

            GUILayout.Label("RAM:", maxLabelWidth);

            // Unity reports systemMemorySize in megabytes.
            GUILayout.TextField(SystemInfo.systemMemorySize.ToString("N0"));

            GUILayout.EndHorizontal();

            // Unity
            GUILayout.BeginHorizontal();

            GUILayout.Label("Unity:", maxLabelWidth);

            GUILayout.TextField(Application.unityVersion);

            GUILayout.EndHorizontal();

            // Hockey
            GUILayout.BeginHorizontal();

            GUILayout.Label("Hockey:", maxLabelWidth);

            // Searches the scene for this component type on every pass and shows its appID, or
            // "N/A" when there is none.
            HockeyAppIOS hockey = FindObjectOfType(typeof(HockeyAppIOS)) as HockeyAppIOS;
            GUILayout.TextField(hockey != null ? hockey.appID : "N/A");

            GUILayout.EndHorizontal();

            // Displays
            GUILayout.Label(string.Format("Displays [{0}]:", Display.displays.Length), maxLabelWidth);

            // Indents the per-display rows, and the matching decrement afterwards restores the
            // previous level.
            IndentLevel++;

            // Each display gets one row with its system size, its rendering size and whether it is
            // Display.main.
            foreach (Display d in Display.displays)
            {
                GUILayout.BeginHorizontal();

                GUILayout.Label("System:", DoNotExpandWidth);

                GUILayout.TextField(d.systemWidth.ToString("D"), maxLabelWidth);
                GUILayout.Label("x", DoNotExpandWidth);
                GUILayout.TextField(d.systemHeight.ToString("D"), maxLabelWidth);

                GUILayout.Label("Render:", DoNotExpandWidth);
                GUILayout.TextField(d.renderingWidth.ToString("D"), maxLabelWidth);
                GUILayout.Label("x", DoNotExpandWidth);
                GUILayout.TextField(d.renderingHeight.ToString("D"), maxLabelWidth);

                GUILayout.Label("Main: " + (d == Display.main), maxLabelWidth);

                GUILayout.EndHorizontal();
            }

            IndentLevel--;
        }

        #endregion
    }

    protected partial class ScreenWindow : GUIWindowBase
    {
        #region Fields

        protected int x;
        protected int y;

        protected GUILayoutOption maxLabelWidth;

        #endregion

        #region Constructor

        public ScreenWindow()
        {
            Name = "Screen";
        }

        #endregion

        #region GUIWindowBase

        /// <summary>
        /// Uses the same fixed 150 width as SystemInfoWindow, then calls UpdateScreenValues once as
        /// part of initialization.
        /// </summary>
        protected override void InitGUI()
        {
            base.InitGUI();

            this.maxLabelWidth = GUILayout.MaxWidth(150);

            UpdateScreenValues();
        }

        #endregion
    }
}
